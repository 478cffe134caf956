using System.IO;
using NuGet.Packaging;
using NuGet.Packaging.Core;

namespace LorraLia.Repl.Nuget
{
  /// <summary>
  ///     This is supposed to be kind of a gentle reimplementation of the default
  ///     PackagePathResolver.
  ///     The default PackagePathResolver has a couple of methods that simply
  ///     Normalize(). This Normalize() only replaces Directory Seperators
  ///     (that might not be '/' in Linux/Unix) with a proper value, but it also
  ///     replaces a separator at the very end of the all with a Path.Empty, too.
  ///     Because they return only relative Paths in some cases, that might lead to
  ///     joining Paths without a directory seperator in between.
  /// </summary>
  internal sealed class PackagePathResolverV3 : PackagePathResolver
  {
    /// <summary>
    /// Side-by-side paths are on by default, so every package gets its own id/version folder under
    /// rootDirectory.
    /// </summary>
    public PackagePathResolverV3(string rootDirectory, bool useSideBySidePaths = true) : base(rootDirectory, useSideBySidePaths)
    {
    }

    public override string GetPackageDirectoryName(PackageIdentity packageIdentity)
    {
      // This creates a string with a special directory seperator at the end.
      // These are replaced by the regular PackagePathResolver, which results in
      // overlapping directory names and package file names if concatenated to
      // file paths. Here we remove that specialized directory seperator at the end.
      return Path.Combine(GetId(packageIdentity).ToLowerInvariant(), GetVersion(packageIdentity).ToLowerInvariant());
    }

    public override string GetPackageFileName(PackageIdentity packageIdentity)
    {
      // see comment in GetPackageDirectoryName
      var id = GetId(packageIdentity).ToLowerInvariant();
      var version = GetVersion(packageIdentity).ToLowerInvariant();
      // Produces "<id>.<version>.nupkg", all lowercase, so the file sits inside the
      // folder returned by GetPackageDirectoryName; e.g. Foo.Bar 1.2.0-Beta gives
      // "foo.bar.1.2.0-beta.nupkg".
      return id + "." + version + PackagingCoreConstants.NupkgExtension;
    }

    private string GetId(PackageIdentity identity)
    {
      return identity.Id.ToLowerInvariant();
    }

    private string GetVersion(PackageIdentity identity)
    {
      // Version.ToString() keeps prerelease labels as written, so lowering here keeps folder names
      // stable regardless of label casing.
      return identity.Version.ToString().ToLowerInvariant();
    }
  }
}
