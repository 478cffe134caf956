/*
 * Makes HTTP GET and form-POST requests and returns the body as an observable string. Get and Post
 * hand the work to Scheduler.Default through Observable.Start. Each request is built as a new
 * HttpWebRequest from the cookies, timeout, user agent, headers, referer and proxy set on this
 * instance. ProcessRequest writes any body, reads the reply as UTF-8 and rejects any status other
 * than 200. GetStreamAsync works differently: it uses a new HttpClient and none of these settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Web;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class ObservableHttpClient : IHttpClient
{
    private static readonly IFluentLog Log = typeof(ObservableHttpClient).PrepareLogger();
    private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 8.0)";
    private readonly IConverter<NameValueCollection, string> nameValueConverter;
    private TimeSpan? timeout;
    private string referer;
    private WebHeaderCollection customHeaders = new();
    private CookieCollection cookies = new();
    private string userAgent = DefaultUserAgent;
    private IWebProxy proxy;

    public ObservableHttpClient(IConverter<NameValueCollection, string> nameValueConverter)
    {
        Guard.ArgumentNotNull(nameValueConverter, nameof(nameValueConverter));
        this.nameValueConverter = nameValueConverter;
    }

    public CookieCollection Cookies
    {
        get => cookies;
        // A null value is replaced with an empty collection, so the request builders can add
        // cookies without a null check.
        set => cookies = value ?? new CookieCollection();
    }

    /// <summary>
    /// When this is null, the request keeps the HttpWebRequest default timeout. Otherwise the value
    /// is cut to whole milliseconds, so 1.5 s becomes 1500.
    /// </summary>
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

    /// <summary>
    /// A new HttpClient is created for each call. Cookies, headers, proxy, timeout and user agent
    /// are not applied to it.
    /// </summary>
    public IObservable<Stream> GetStreamAsync(Uri uri)
    {
        Guard.ArgumentNotNull(uri, nameof(uri));

        var httpClient = new HttpClient();
        return httpClient.GetStreamAsync(uri).ToObservable();
    }

    public IObservable<string> Post(string uri, NameValueCollection args)
    {
        Guard.ArgumentNotNullOrEmpty(() => uri);
        Guard.ArgumentNotNull(args, nameof(args));
        // Observable.Start begins the work at once rather than on subscribe. Properties are read
        // on the background thread when the request runs, and exceptions reach subscribers as
        // OnError.
        return Observable.Start(() => PostInternal(uri, args), Scheduler.Default);
    }

    public IObservable<string> Get(string uri)
    {
        Guard.ArgumentNotNullOrEmpty(() => uri);
        return Observable.Start(() => GetInternal(uri), Scheduler.Default);
    }

    private string GetInternal(string uri)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Starting GET request to " + uri + " (no params in URL)...");
        }

        var httpRequest = WebRequest.CreateHttp(uri);

        // The Cookies collection is added to a container created for this request only.
        httpRequest.CookieContainer = new CookieContainer();
        httpRequest.CookieContainer.Add(Cookies);

        var requestTimeout = Timeout;
        if (requestTimeout != null)
        {
            TimeSpan? currentTimeout = Timeout;
            httpRequest.Timeout = (int)currentTimeout.Value.TotalMilliseconds;
        }

        httpRequest.UserAgent = UserAgent;
        // CustomHeaders are added to the request's own header collection.
        httpRequest.Headers.Add(CustomHeaders);
        httpRequest.Referer = Referer;
        httpRequest.Method = "GET";
        // An empty body means ProcessRequest skips the stream write for this request.
        return ProcessRequest(httpRequest, string.Empty);
    }

    private string PostInternal(string uri, NameValueCollection args)
    {
        // With args a=[1,2] and b=[x], this gives "a=1&b=x&a=2".
        var requestContent = nameValueConverter.Convert(args);
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Starting POST request to " + uri + ", params: " + requestContent);
            // The parameter string is split on '&' so each key=value appears as its own dumped
            // item.
            Log.Debug("Params: " + ObjectExtensions.DumpToString(StringExtensions.SplitTrim(requestContent, '&')));
        }

        var httpRequest = WebRequest.CreateHttp(uri);

        httpRequest.CookieContainer = new CookieContainer();
        httpRequest.CookieContainer.Add(Cookies);

        var requestTimeout = Timeout;
        if (requestTimeout != null)
        {
            TimeSpan? currentTimeout = Timeout;
            httpRequest.Timeout = (int)currentTimeout.Value.TotalMilliseconds;
        }

        httpRequest.UserAgent = UserAgent;
        httpRequest.Headers.Add(CustomHeaders);
        httpRequest.Referer = Referer;
        httpRequest.Method = "POST";
        httpRequest.ContentType = "application/x-www-form-urlencoded";
        httpRequest.AllowAutoRedirect = true;
        httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        return ProcessRequest(httpRequest, requestContent);
    }

    private string ProcessRequest(HttpWebRequest httpRequest, string requestData)
    {
        var requestProxy = Proxy;
        if (requestProxy != null)
        {
            if (Log.IsDebugEnabled)
            {
                // The proxy is set only when one was assigned. Otherwise the request keeps the
                // proxy HttpWebRequest already has.
                Log.Debug($"[WEB-CLIENT] No default proxy is set (via standard configuration), setting it to {requestProxy}, destination: {httpRequest.RequestUri}");
            }

            httpRequest.Proxy = requestProxy;
        }

        // The body has to be written before GetResponse is called. It is skipped for GET and for
        // empty data, and it is sent as ASCII bytes.
        if (httpRequest.Method != @"GET" && !(string.IsNullOrEmpty(requestData)))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Had to do manual data stream write");
            }

            var requestBytes = Encoding.ASCII.GetBytes(requestData);
            using (var requestStream = httpRequest.GetRequestStream())
            {
                requestStream.Write(requestBytes, 0, requestBytes.Length);
            }
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[WEB-CLIENT] Sending {httpRequest.Method} request with timeout={httpRequest.Timeout} (max) using proxy: {httpRequest.RequestUri}");
        }

        // The body is read before EnsureSuccess runs. So a non-200 response that GetResponse
        // returns still has its body read, and then it fails.
        using (var httpResponse = (HttpWebResponse)httpRequest.GetResponse())
        {
            using (var responseStream = httpResponse.GetResponseStream())
            {
                string result;
                if (responseStream != null)
                {
                    // The response bytes are decoded as UTF-8 whatever charset the response
                    // declares.
                    var webResponseStreamContents = responseStream.ReadToEnd() ?? new byte[0];
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[WEB-CLIENT] Received response {httpResponse.StatusCode}, content length: {webResponseStreamContents.Length}");
                    }

                    result = Encoding.UTF8.GetString(webResponseStreamContents);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[WEB-CLIENT] Result Data string length: {result.Length}");
                    }
                }
                else
                {
                    // A missing response stream gives an empty result but still goes through the
                    // status check below.
                    Log.Warn($"[WEB-CLIENT] Returned empty response, status: {httpResponse.StatusCode}");
                    result = string.Empty;
                }

                EnsureSuccess(httpResponse);
                return result;
            }
        }
    }

    /// <summary>
    /// Only 200 OK passes. Other statuses, including 201 or 204, throw an ArgumentException that
    /// carries the status code and description.
    /// </summary>
    private static void EnsureSuccess(HttpWebResponse httpResponse)
    {
        if (httpResponse.StatusCode == HttpStatusCode.OK)
        {
            return;
        }

        throw new ArgumentException($"Failed to do a request, {httpResponse.StatusCode}[{httpResponse.StatusDescription}]");
    }
}
