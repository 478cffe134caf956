// Stand-in for Squirrel's update manager (the framework is not served here). An install root holds the program
// in "app-<version>" folders and the downloaded packages in "packages"; the update source (a folder or an
// http(s)/file URL) holds a release list, RELEASES, and the packages it names (zip archives). The manager reads the
// list, finds the newest release above the running version, downloads its package into "packages", refuses it when
// its SHA1 differs from the list's, and applies it by extracting it into a new "app-<version>" folder beside the
// running one.
using System.IO.Compression;

namespace Squirrel;

public sealed class UpdateManager
{
    private readonly string updateSource;
    private readonly Version currentVersion;
    private readonly IFileDownloader downloader;

    public UpdateManager(string urlOrPath, Version currentVersion, string rootDirectory, IFileDownloader downloader)
    {
        // A folder is read through its file URL, so both kinds of source go through the downloader.
        updateSource = (Uri.TryCreate(urlOrPath, UriKind.Absolute, out var uri) ? uri : new Uri(Path.GetFullPath(urlOrPath))).AbsoluteUri.TrimEnd('/');
        this.currentVersion = currentVersion;
        this.downloader = downloader;
        RootDirectory = rootDirectory;
    }

    public string RootDirectory { get; }

    public string PackagesDirectory => Path.Combine(RootDirectory, "packages");

    public async Task<UpdateInfo> CheckForUpdate()
    {
        Directory.CreateDirectory(PackagesDirectory);
        var releasesFile = Path.Combine(PackagesDirectory, "RELEASES");
        await downloader.DownloadFile($"{updateSource}/RELEASES", releasesFile, null);
        var newest = ReleaseEntry.ParseReleaseFile(await File.ReadAllTextAsync(releasesFile))
            .Where(x => x.Version.Version > currentVersion)
            .MaxBy(x => x.Version.Version);
        return new UpdateInfo(currentVersion, newest);
    }

    /// <summary>
    /// Downloads the package of the release into the packages folder; a package whose SHA1 differs from the
    /// release list's is deleted and refused (InvalidDataException).
    /// </summary>
    public async Task DownloadReleases(ReleaseEntry release, Action<int> progress = null)
    {
        var package = Path.Combine(PackagesDirectory, release.Filename);
        await downloader.DownloadFile($"{updateSource}/{Uri.EscapeDataString(release.Filename)}", package, progress);
        string sha1;
        using (var stream = File.OpenRead(package))
        {
            sha1 = Convert.ToHexString(await System.Security.Cryptography.SHA1.HashDataAsync(stream));
        }

        if (!string.Equals(sha1, release.SHA1, StringComparison.OrdinalIgnoreCase))
        {
            File.Delete(package);
            throw new InvalidDataException($"Checksum of {release.Filename} is {sha1}, the release list says {release.SHA1}");
        }
    }

    /// <summary>
    /// Extracts the downloaded package of the update's release into "app-<version>" of the install root and
    /// returns that folder.
    /// </summary>
    public string ApplyReleases(UpdateInfo updateInfo)
    {
        var release = updateInfo.FutureReleaseEntry ?? throw new InvalidOperationException($"Version {updateInfo.CurrentVersion} is up to date, nothing to apply");
        var target = Path.Combine(RootDirectory, $"app-{release.Version}");
        ZipFile.ExtractToDirectory(Path.Combine(PackagesDirectory, release.Filename), target, true);
        return target;
    }
}
