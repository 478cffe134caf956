// Stand-in for Squirrel's downloader contract (the framework is not served here): how the update manager
// fetches the release list and the packages; the program hands in its own downloader.
namespace Squirrel;

public interface IFileDownloader
{
    /// <summary>
    /// Downloads url into targetFile; progress is a percentage from 0 to 100 and may be null.
    /// </summary>
    Task DownloadFile(string url, string targetFile, Action<int> progress);
}
