/*
 * Downloads a URL either to a file on disk, reporting percentage progress, or into memory as a
 * byte array. Each call makes a fresh client through GetWebClient and disposes it when the call
 * ends, so no client is shared between downloads.
 */
using System;
using System.Net;
using System.Reactive.Linq;
using System.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class CredentialedFileDownloader : Squirrel.Core.IFileDownloader
    {
        private readonly NetworkCredential? credentials;
        private static readonly IFluentLog Log = typeof(CredentialedFileDownloader).PrepareLogger();

        public CredentialedFileDownloader(NetworkCredential? credentials)
        {
            this.credentials = credentials;
        }

        public async Task DownloadFile(string url, string targetFile, Action<int>? progress)
        {
            using var wc = GetWebClient();
            // Each progress event is turned into its percentage and passed to the callback; a null
            // callback makes every event a no-op. The subscription is declared after the client,
            // so it is disposed first, which detaches the handler before the client goes away.
            using var disposable = Observable.FromEventPattern<DownloadProgressChangedEventHandler, DownloadProgressChangedEventArgs>(h => wc.DownloadProgressChanged += h, h => wc.DownloadProgressChanged -= h)
                .Select(x => x.EventArgs.ProgressPercentage)
                .Subscribe(x => progress?.Invoke(x));

            // Awaiting here keeps both using scopes alive until the download has finished.
            await wc.DownloadFileTaskAsync(url, targetFile);
        }

        public async Task<byte[]> DownloadFile(string url)
        {
            using var wc = GetWebClient();
        
            Log.Debug(() => $"Download request: {url}");

            return await wc.DownloadDataTaskAsync(url);
        }
    }
}
