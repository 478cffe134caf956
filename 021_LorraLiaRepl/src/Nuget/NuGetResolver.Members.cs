using System.IO;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using TordaLor.Logging;

namespace LorraLia.Repl.Nuget;

internal sealed partial class NuGetResolver
{
    /// <summary>
    /// Name of the folder in a package root that holds a Razor class library's static web assets.
    /// </summary>
    private const string StaticWebAssetsFolderName = "staticwebassets";

    public async Task<IReadOnlyList<IPackageSearchMetadata>> FindPackagesAsync(
        string searchTerm,
        bool includePrerelease,
        CancellationToken cancellationToken = default)
    {
        var sourceRepository = Repository.Factory.GetCoreV3(DefaultPackageSource);
        var logger = Log.WithSuffix($"NugetSearch {searchTerm}");
        var searchResource = await sourceRepository.GetResourceAsync<PackageSearchResource>(cancellationToken).ConfigureAwait(false);
        var packages = await searchResource.SearchAsync(searchTerm, new SearchFilter(includePrerelease), skip: 0, take: 20, new FluentToNuGetLogger(logger), cancellationToken).ConfigureAwait(false);
        return packages.ToArray();
    }

    /// <summary>
    /// Root folder of the extracted package, downloading it first when it is not there yet.
    /// </summary>
    public async Task<DirectoryInfo> ResolvePackageRoot(CsharpPackageReference packageReference, CancellationToken cancellationToken = default)
    {
        await mutex.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var packageDirectory = GetPackageDirectory(packageReference);
            if (!Directory.Exists(packageDirectory.FullName))
            {
                Log.Debug($"Downloading package: {packageReference}");
                await DownloadAndExtractPackageAsync(ToPackageIdentity(packageReference), cancellationToken).ConfigureAwait(false);
            }

            return packageDirectory;
        }
        finally
        {
            mutex.Release();
        }
    }

    public async Task<DirectoryInfo> ResolveStaticWebAssetsRoot(CsharpPackageReference packageReference, CancellationToken cancellationToken = default)
    {
        var packageRoot = await ResolvePackageRoot(packageReference, cancellationToken).ConfigureAwait(false);
        return new DirectoryInfo(Path.Combine(packageRoot.FullName, StaticWebAssetsFolderName));
    }
}

/// <summary>
/// Failure to resolve a package or its dependencies.
/// </summary>
public sealed class NuGetResolverException : Exception
{
    public NuGetResolverException(string message) : base(message)
    {
    }
}
