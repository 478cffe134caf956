using System;
using System.Threading.Tasks;

namespace TordaLor.Squirrel.Core
{
    /// <summary>
    /// Downloads update files; progress is reported as a percentage from 0 to 100.
    /// </summary>
    internal interface IFileDownloader
    {
        Task DownloadFile(string url, string targetFile, Action<int> progress);
    }
}
