/*
 * Performs HTTP GET and form POST requests on a background scheduler and returns each response
 * body as one string through an observable. Get and Post check their arguments and hand the work
 * to ProcessGet or ProcessPost. Those methods build an HttpWebRequest from the shared settings
 * (cookies, custom headers, referer, user agent, timeout) and pass it to GetResponse, which
 * applies the proxy, writes any body, reads the reply and checks its status. The settings are
 * instance state read when the background work runs, so a change made after calling Get or Post
 * may or may not reach that request. GetStreamAsync takes a separate path through
 * System.Net.Http.HttpClient and uses none of these settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

using Guard = TordaLor.Guard;

namespace TordaLor.Communications;

internal sealed class ObservableHttpClient : IHttpClient
{
    private static readonly IFluentLog Log = typeof(ObservableHttpClient).PrepareLogger();
    /// <summary>
    /// Sent as the user agent until UserAgent is given another value.
    /// </summary>
    private static readonly string DefaultUserAgent = "PoeHUD";

    /// <summary>
    /// Turns the form fields given to Post into the encoded request body.
    /// </summary>
    private readonly IConverter<NameValueCollection,string> nameValueCollectionConverter;
    private CookieCollection cookies = new CookieCollection();
    private TimeSpan? timeout;
    private WebHeaderCollection customHeaders = new WebHeaderCollection();
    private string referer;
    private string userAgent = DefaultUserAgent;
    private IWebProxy proxy;

    public ObservableHttpClient(
        IConverter<NameValueCollection,string> nameValueCollectionConverter)
    {
        Guard.ArgumentNotNull(nameValueCollectionConverter, nameof(nameValueCollectionConverter));
        this.nameValueCollectionConverter = nameValueCollectionConverter;
    }

    public CookieCollection Cookies
    {
        get { return cookies; }
        // A null value is replaced by an empty collection, so ProcessGet and ProcessPost can
        // always pass it to CookieContainer.Add.
        set { cookies = value ?? new CookieCollection(); }
    }

    public TimeSpan? Timeout
    {
        get { return timeout; }
        set { timeout = value; }
    }

    public WebHeaderCollection CustomHeaders
    {
        get { return customHeaders; }
        // Null is handled the same way as in Cookies, so Headers.Add never receives null.
        set { customHeaders = value ?? new WebHeaderCollection(); }
    }

    public string Referer
    {
        get { return referer; }
        set { referer = value; }
    }

    public string UserAgent
    {
        get { return userAgent; }
        set { userAgent = value; }
    }

    public IWebProxy Proxy
    {
        get { return proxy; }
        set { proxy = value; }
    }

    public IObservable<Stream> GetStreamAsync(Uri url)
    {
        Guard.ArgumentNotNull(url, nameof(url));
            
        var client = new System.Net.Http.HttpClient();
        // A new client is created on each call, and the observable yields the response stream once
        // the task completes; the configured cookies, headers, proxy and timeout do not apply
        // here.
        return client.GetStreamAsync(url).ToObservable();
    }

    public IObservable<string> Post(string url, NameValueCollection data)
    {
        Guard.ArgumentNotNullOrEmpty(url, nameof(url));
        Guard.ArgumentNotNull(data, nameof(data));

        // Observable.Start begins the work on the thread pool at once rather than on subscription,
        // and emits either the body string or the exception thrown by ProcessPost.
        return Observable.Start(() => ProcessPost(url, data), Scheduler.Default);
    }

    public IObservable<string> Get(string url)
    {
        Guard.ArgumentNotNullOrEmpty(url, nameof(url));

        return Observable.Start(() => ProcessGet(url), Scheduler.Default);
    }
        
    private string ProcessGet(string url)
    {
        if (Log.IsDebugEnabled) Log.Debug($"REQUEST {url} ");
        
        var httpWebRequest = WebRequest.CreateHttp(url);
        // A fresh container is filled from Cookies for each request; cookies the server sets stay
        // in this container and are not written back to Cookies.
        httpWebRequest.CookieContainer = new CookieContainer();
        httpWebRequest.CookieContainer.Add(Cookies);
        httpWebRequest.Headers.Add(CustomHeaders);
        httpWebRequest.Referer = Referer;
        httpWebRequest.UserAgent = UserAgent;
        if (Timeout != null)
        {
            // The milliseconds are truncated to int, so a Timeout of 30 seconds becomes 30000.
            httpWebRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
        }
        httpWebRequest.Method = "GET";

        // An empty body is passed because GetResponse writes no body for GET.
        return GetResponse(httpWebRequest, string.Empty);
    }

    private string ProcessPost(string url, NameValueCollection data)
    {
        // The body is built before logging so the debug lines show exactly what is sent.
        var postData = nameValueCollectionConverter.Convert(data);
        if (Log.IsDebugEnabled) Log.Debug($"REQUEST {url}: {postData}");
        if (Log.IsDebugEnabled) Log.Debug($"DEBUG: DUMPED POSTDATA: {postData.SplitTrim('&').DumpToString()}");

        var httpWebRequest = WebRequest.CreateHttp(url);
        httpWebRequest.CookieContainer = new CookieContainer();
        httpWebRequest.CookieContainer.Add(Cookies);
        httpWebRequest.Headers.Add(CustomHeaders);
        httpWebRequest.Referer = Referer;
        httpWebRequest.UserAgent = UserAgent;
        httpWebRequest.AllowAutoRedirect = true;
        if (Timeout != null)
        {
            httpWebRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
        }
        // Responses compressed with gzip or deflate are decompressed before GetResponse reads
        // them.
        httpWebRequest.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
        httpWebRequest.ContentType = "application/x-www-form-urlencoded";
        httpWebRequest.Method = "POST";

        return GetResponse(httpWebRequest, postData);
    }

    private string GetResponse(HttpWebRequest httpWebRequest, string postData)
    {
        if (Proxy != null)
        {
            if (Log.IsDebugEnabled) Log.Debug($"DEBUG: Request going by proxy {Proxy} to uri: {httpWebRequest.RequestUri}");
            // When Proxy is null this line is skipped and the request keeps its default proxy
            // setting.
            httpWebRequest.Proxy = Proxy;
        }
            
        if (httpWebRequest.Method != "GET")
        {
            // An empty POST body means the request stream is never opened.
            if (!string.IsNullOrEmpty(postData))
            {
                if (Log.IsDebugEnabled) Log.Debug("[GetResponse] POSTING DATA");

                // The body is encoded as ASCII, while the response below is decoded as UTF-8.
                var bytes = Encoding.ASCII.GetBytes(postData);
                // The body must be written and its stream disposed before GetResponse is called
                // below.
                using var requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
            }
        }
            
        if (Log.IsDebugEnabled) Log.Debug($"DEBUG: method: {httpWebRequest.Method}, timeout: {httpWebRequest.Timeout}, hostname: {httpWebRequest.RequestUri}");

        using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
        {
            using var stream = httpResponse.GetResponseStream();
            var result = string.Empty;

            if (stream != null)
            {
                // A null byte array is treated as empty, so Length and GetString always get input.
                var input = stream.ReadToEnd() ?? new byte[0];
                if (Log.IsDebugEnabled) Log.Debug($"DEBUG: status code: {httpResponse.StatusCode}, bytes read: {input.Length}");
                result = Encoding.UTF8.GetString(input);
                if (Log.IsDebugEnabled) Log.Debug($"DEBUG: String read: {result.Length}B");
            }
            else
            {
                Log.Warn($"GetResponse: Stream received is null. Status: {httpResponse.StatusCode}");
            }

            // The status is checked only after the body has been read. HttpWebRequest.GetResponse
            // already throws WebException for error statuses, so this catches any other non-200
            // status that returns normally, such as 204.
            ThrowExceptionIfWrongResponseCode(httpResponse);
            return result;
        }
    }
        
    /// <summary>
    /// Only 200 OK passes; any other status throws ArgumentException carrying the status code and
    /// its description.
    /// </summary>
    private static void ThrowExceptionIfWrongResponseCode(HttpWebResponse response)
    {
        if (response.StatusCode == HttpStatusCode.OK)
        {
            return;
        }

        throw new ArgumentException($"Number:{response.StatusCode}. name:{response.StatusDescription}. Description:");
    }
}
