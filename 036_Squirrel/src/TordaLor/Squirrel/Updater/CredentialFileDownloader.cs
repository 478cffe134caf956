/*
 * Downloads files and raw bytes over HTTP using WebClient instances that carry the given network
 * credentials. Each public method builds its own client through CreateWebClient and disposes it
 * when the request ends. When a user name is set, CreateWebClient also adds a pre-emptive Basic
 * Authorization header. Size lookups are refused for credentialed sources and otherwise handed to
 * FileSizeResolver.
 */
using System;
using System.Net;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using log4net;
using TordaLor.Squirrel.Core;
using TordaLor.Squirrel.Scaffolding;

namespace TordaLor.Squirrel.Updater;

internal sealed class CredentialFileDownloader : IFileDownloader
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(CredentialFileDownloader));

    /// <summary>
    /// Must be non-null, because CreateWebClient and GetSize read its UserName without a check.
    /// </summary>
    private readonly NetworkCredential credentials;

    public CredentialFileDownloader(NetworkCredential credentials)
    {
        this.credentials = credentials;
    }

    public async Task DownloadFile(string url, string destinationPath, Action<int> progressCallback)
    {
        // Disposing the group on exit, whether the download completes or throws, detaches the
        // progress handler and disposes the client together.
        using (CompositeDisposable anchors = new CompositeDisposable())
        {
            WebClient webClient = CreateWebClient();
            anchors.Add(webClient);

            anchors.Add(Observable.FromEventPattern<DownloadProgressChangedEventHandler, DownloadProgressChangedEventArgs>(
                    handler => webClient.DownloadProgressChanged += handler,
                    handler => webClient.DownloadProgressChanged -= handler)
                .Where(x => progressCallback != null)
                .Subscribe(x => progressCallback(x.EventArgs.ProgressPercentage)));

            Log.Debug($"Downloading {url} to {destinationPath}");
            await webClient.DownloadFileTaskAsync(url, destinationPath);
        }
    }

    public async Task<byte[]> DownloadUrl(string url)
    {
        WebClient webClient = CreateWebClient();
        try
        {
            Log.Debug("Downloading data from " + url + "...");
            return await webClient.DownloadDataTaskAsync(url);
        }
        finally
        {
            webClient.Dispose();
        }
    }

    public Task<long> GetSize(string url)
    {
        // Any non-empty user name triggers this, even when the password is empty.
        if (!string.IsNullOrEmpty(credentials.UserName))
        {
            throw new NotSupportedException("Lookup of remote ContentLength for private repositories is not currently supported");
        }

        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            throw new FormatException($"URI ({url}) is invalid");
        }

        return FileSizeResolver.GetFileSize(uri);
    }

    private WebClient CreateWebClient()
    {
        WebClient webClient = new WebClient
        {
            Credentials = credentials
        };
        // Setting the header up front sends the credentials on the first request rather than only
        // after a server challenge; an empty user name leaves only the Credentials property in
        // place.
        if (!string.IsNullOrEmpty(credentials.UserName))
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(credentials.UserName);
            stringBuilder.Append(':');
            if (!string.IsNullOrEmpty(credentials.Password))
            {
                // The colon is always appended, so user "u" with no password encodes "u:".
                stringBuilder.Append(credentials.Password);
            }

            // Encoding.ASCII turns each non-ASCII character into '?', so such user names or
            // passwords are sent altered.
            string value = Convert.ToBase64String(Encoding.ASCII.GetBytes(stringBuilder.ToString()));
            webClient.Headers[HttpRequestHeader.Authorization] = "Basic " + value;
        }

        return webClient;
    }
}
