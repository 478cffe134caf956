/*
 * Sends HTTP GET and form-encoded POST requests and returns the response body as an observable
 * string, and also offers a plain stream download. Get and Post hand the blocking work to
 * Scheduler.Default through Observable.Start. Both paths build an HttpWebRequest in CreateRequest
 * from the current property values; ProcessHttpRequest then writes any POST body, reads the whole
 * response as UTF-8 and rejects any status other than 200. Because the properties are read when a
 * request is built, changes apply only to requests built afterwards. GetStreamAsync uses a fresh
 * HttpClient and applies none of these settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class ReactiveHttpClient : IHttpClient
{
    private static readonly IFluentLog Log = typeof(ReactiveHttpClient).PrepareLogger();
    private static readonly string DefaultUserAgent = "Gui";
    private readonly IConverter<NameValueCollection, string> queryStringConverter;
    private CookieCollection cookieCollection = new();
    private WebHeaderCollection customHeaders = new();
    private TimeSpan? timeout;
    private string referer;
    private string userAgent = DefaultUserAgent;
    private IWebProxy proxy;

    public ReactiveHttpClient(IConverter<NameValueCollection, string> queryStringConverter)
    {
        Guard.ArgumentNotNull(queryStringConverter, nameof(queryStringConverter));

        this.queryStringConverter = queryStringConverter;
    }

    public CookieCollection Cookies
    {
        get => cookieCollection;
        // Null is replaced by an empty collection, so CreateRequest can always add it to the
        // request's cookie container.
        set => cookieCollection = value ?? new CookieCollection();
    }

    public TimeSpan? Timeout
    {
        get => timeout;
        set => timeout = value;
    }

    public WebHeaderCollection CustomHeaders
    {
        get => customHeaders;
        set => customHeaders = value ?? new WebHeaderCollection();
    }

    public string Referer
    {
        get => referer;
        set => referer = value;
    }

    public string UserAgent
    {
        get => userAgent;
        set => userAgent = value;
    }

    public IWebProxy Proxy
    {
        get => proxy;
        set => proxy = value;
    }

    public IObservable<Stream> GetStreamAsync(Uri uri)
    {
        Guard.ArgumentNotNull(uri, nameof(uri));
        
        var client = new System.Net.Http.HttpClient();
        return client.GetStreamAsync(uri).ToObservable();
    }

    public IObservable<string> Post(string uri, NameValueCollection parameters)
    {
        Guard.ArgumentNotNullOrEmpty(uri, nameof(uri));
        Guard.ArgumentNotNull(parameters, nameof(parameters));

        // Observable.Start runs PostInternal on a pool thread as soon as Post is called, not on
        // subscription. Errors from the request, including a non-200 status, reach subscribers as
        // OnError.
        return Observable.Start(() => PostInternal(uri, parameters), Scheduler.Default);
    }

    public IObservable<string> Get(string uri)
    {
        Guard.ArgumentNotNullOrEmpty(uri, nameof(uri));
        return Observable.Start(() => GetInternal(uri), Scheduler.Default);
    }

    private string GetInternal(string uri)
    {
        Log.Debug("HTTP GET request start: " + uri);
        var request = CreateRequest(uri);
        request.Method = "GET";
        return ProcessHttpRequest(request, string.Empty);
    }

    private string PostInternal(string uri, NameValueCollection parameters)
    {
        // The converter yields pairs joined with '&' with URL-encoded values, matching the form
        // content type set below.
        var postBody = queryStringConverter.Convert(parameters);
        Log.Debug("HTTP POST request start: " + uri + " Body: " + postBody);
        Log.Debug(() => $"Parameters:\n{postBody.SplitTrim('&').DumpToString()}");
        var req = CreateRequest(uri);
        req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        req.Method = "POST";
        req.ContentType = "application/x-www-form-urlencoded";
        return ProcessHttpRequest(req, postBody);
    }

    private HttpWebRequest CreateRequest(string uri)
    {
        var req = WebRequest.CreateHttp(uri);
        req.Referer = Referer;
        req.UserAgent = UserAgent;
        // Each request gets a new container that receives a copy of Cookies. Cookies set by the
        // server land in that container, not in Cookies.
        req.CookieContainer = new CookieContainer();
        req.CookieContainer.Add(Cookies);
        req.AllowAutoRedirect = true;
        if (Timeout.HasValue)
        {
            // Fractional milliseconds are truncated: 1.5 s gives 1500, and 0.9 ms gives 0.
            req.Timeout = (int)Timeout.Value.TotalMilliseconds;
        }
        req.Headers.Add(CustomHeaders);
        return req;
    }

    private string ProcessHttpRequest(HttpWebRequest req, string postBody)
    {
        var targetProxy = Proxy;
        if (targetProxy != null)
        {
            Log.Debug(() => $"Proxy set: {targetProxy} for request {req.RequestUri}");
            req.Proxy = targetProxy;
        }

        // GET passes an empty body, and an empty POST body writes nothing, so the request stream
        // is opened only when there are bytes to send.
        if (req.Method == "POST" && !string.IsNullOrEmpty(postBody))
        {
            Log.Debug("Setting POST parameters to request");
            var bytes = System.Text.Encoding.ASCII.GetBytes(postBody);
            using var reqStream = req.GetRequestStream();
            reqStream.Write(bytes, 0, bytes.Length);
        }

        Log.Debug(() => $"Requesting {req.Method}, Timeout - {req.Timeout} ms, uri - {req.RequestUri}");
        using var response = (HttpWebResponse)req.GetResponse();

        using var resStream = response.GetResponseStream();
        string result;
        if (resStream != null)
        {
            var bytes = resStream.ReadToEnd() ?? new byte[0];
            Log.Debug(() => $"Response status: {response.StatusCode}, received bytes: {bytes.Length}");
            result = System.Text.Encoding.UTF8.GetString(bytes);
            Log.Debug(() => $"Response Length:{result.Length}");
        }
        else
        {
            Log.Warn($"Error while receiving http response from server: {response.StatusCode}");
            result = string.Empty;
        }
        // The body is read before the status check, so a non-200 response is fully consumed before
        // the exception is thrown. GetResponse itself throws WebException for error statuses such
        // as 404.
        EnsureStatusCodeIsSuccessful(response);
        return result;
    }

    private static void EnsureStatusCodeIsSuccessful(HttpWebResponse response)
    {
        // Only 200 passes. Any other status that reaches here, such as 204 No Content, raises
        // ArgumentException carrying the description and the code.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            return;
        }

        var exceptionReason = $"{response.StatusDescription}: {response.StatusCode}";
        throw new ArgumentException(exceptionReason);
    }
}
