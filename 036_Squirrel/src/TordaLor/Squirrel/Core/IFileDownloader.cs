namespace TordaLor.Squirrel.Core
{
    /// <summary>
    /// Downloads update files for the update manager (its downloader contract, DownloadFile); progress is reported
    /// as a percentage from 0 to 100.
    /// </summary>
    internal interface IFileDownloader : global::Squirrel.IFileDownloader
    {
    }
}
