/*
 * Searches NuGet and resolves a package reference into its dependency closure, folders, roots and
 * compiler references. Each resolution method comes in two forms. One takes an explicit
 * NuGetFramework, while the other leaves the framework choice to the implementation.
 */
using System.IO;
using Microsoft.CodeAnalysis;
using NuGet.Frameworks;
using NuGet.Protocol.Core.Types;

namespace LorraLia.Repl.Nuget;

public interface INuGetResolver
{
    Task<IReadOnlyList<IPackageSearchMetadata>> FindPackagesAsync(string searchTerm, CancellationToken cancellationToken = default);

    /// <summary>
    /// Same search as the overload above, but the caller states whether prerelease versions are
    /// included.
    /// </summary>
    Task<IReadOnlyList<IPackageSearchMetadata>> FindPackagesAsync(string searchTerm, bool includePrerelease, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the package together with its dependencies as references.
    /// </summary>
    Task<IReadOnlyList<CsharpPackageReference>> ResolvePackageWithDependencies(CsharpPackageReference packageReference, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<DirectoryInfo>> ResolvePackageFolders(CsharpPackageReference packageReference, CancellationToken cancellationToken = default);

    /// <summary>
    /// The package's root directory on disk.
    /// </summary>
    Task<DirectoryInfo> ResolvePackageRoot(CsharpPackageReference packageReference, CancellationToken cancellationToken = default);

    /// <summary>
    /// Root of the package's static web assets.
    /// </summary>
    Task<DirectoryInfo> ResolveStaticWebAssetsRoot(CsharpPackageReference packageReference, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gives references as the general MetadataReference type, while ResolveReferences gives
    /// PortableExecutableReference.
    /// </summary>
    Task<IReadOnlyList<MetadataReference>> Resolve(CsharpPackageReference packageReference, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PortableExecutableReference>> ResolveReferences(CsharpPackageReference packageReference, CancellationToken cancellationToken = default);

    /// <summary>
    /// Framework-specific form; the closure may differ per target framework.
    /// </summary>
    Task<IReadOnlyList<CsharpPackageReference>> ResolvePackageWithDependencies(CsharpPackageReference packageReference, NuGetFramework targetFramework, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<DirectoryInfo>> ResolvePackageFolders(CsharpPackageReference packageReference, NuGetFramework targetFramework, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PortableExecutableReference>> ResolveReferences(CsharpPackageReference packageReference, NuGetFramework targetFramework, CancellationToken cancellationToken = default);
}
