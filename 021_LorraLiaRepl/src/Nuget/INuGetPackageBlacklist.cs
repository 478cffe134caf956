/*
 * Decides whether a package is excluded for a target framework, and why.
 */
using NuGet.Frameworks;
using NuGet.Packaging.Core;

namespace LorraLia.Repl.Nuget;

public interface INuGetPackageBlacklist
{
    bool IsExcluded(NuGetFramework targetFramework, PackageIdentity identity, out string reason);
}
