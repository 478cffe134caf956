/*
 * Sends GET and form POST requests through HttpWebRequest and returns the response body as an
 * observable string. The settings (cookies, headers, timeout, referer, user agent, proxy) live in
 * fields and are read when each request is built, so a change applies only to later calls. Get and
 * Post check their arguments, then run ExecuteGet or ExecutePost on Scheduler.Default. Each builds
 * a fresh request and hands it to Execute, which sets the proxy, writes any body, reads the reply
 * as UTF-8 and throws unless the status is 200. GetStreamAsync uses a separate HttpClient and none
 * of these settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Web;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class WebHttpClient : IHttpClient 
{
    private static readonly IFluentLog Log = typeof(WebHttpClient).PrepareLogger();
    private static readonly string DefaultUserAgent = "UserAgent";
        
    /// <summary>
    /// Turns POST data into the URL-encoded body string.
    /// </summary>
    private readonly IConverter<NameValueCollection, string> converter;
    private CookieCollection cookies = new();
    private WebHeaderCollection customHeaders = new();
    private TimeSpan? timeout;
    private string referer;
    private string userAgent = DefaultUserAgent;
    private IWebProxy proxy;

    public WebHttpClient(IConverter<NameValueCollection, string> converter)
    {
        Guard.ArgumentNotNull(converter, nameof(converter));
            
        this.converter = converter;
    }

    public CookieCollection Cookies
    {
        get => cookies;
        // A null assignment becomes an empty collection, so the request builders can add it
        // without a null check.
        set => cookies = value ?? new CookieCollection();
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

        var client = new HttpClient();
        // The task becomes a sequence that yields the stream once, or the request error.
        return client.GetStreamAsync(uri).ToObservable();
    }

    public IObservable<string> Post(string url, NameValueCollection data)
    {
        Guard.ArgumentNotNullOrEmpty(url, nameof(url));
        Guard.ArgumentNotNull(data, nameof(data));
        
        // Observable.Start runs the blocking post on the default scheduler; the sequence yields
        // the body once or carries the exception thrown by Execute.
        return Observable.Start(() => ExecutePost(url, data), Scheduler.Default);
    }

    public IObservable<string> Get(string url)
    {
        Guard.ArgumentNotNullOrEmpty(url, nameof(url));
        
        return Observable.Start(() => ExecuteGet(url), Scheduler.Default);
    }

    private string ExecuteGet(string url)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sending GET request to {url}...");
        }
            
        var request = WebRequest.CreateHttp(url);
        request.Method = "GET";
        // Each request gets a new container filled from Cookies; cookies the server sets stay in
        // that container and are not copied back.
        request.CookieContainer = new CookieContainer();
        request.UserAgent = UserAgent;
        request.Headers.Add(CustomHeaders);

        var requestTimeout = Timeout;
        if (requestTimeout != null)
        {
            // The timeout is converted to whole milliseconds, e.g. 30 seconds becomes 30000; with
            // no Timeout the request keeps its own default.
            request.Timeout = (int) requestTimeout.Value.TotalMilliseconds;
        }
        request.Referer = Referer;
        request.CookieContainer.Add(Cookies);
        // The empty body makes Execute skip writing the request stream.
        return Execute(request, string.Empty);
    }

    private string ExecutePost(string url, NameValueCollection data)
    {
        var postData = converter.Convert(data);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sending POST request to {url}, data raw string: {postData}");
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Request Params: {postData.SplitTrim('&').DumpToString()}");
        }

        var request = WebRequest.CreateHttp(url);
        request.Method = "POST";
        request.AllowAutoRedirect = true;
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.ContentType = "application/x-www-form-urlencoded";
        request.UserAgent = UserAgent;
        request.Headers.Add(CustomHeaders);
        request.CookieContainer = new CookieContainer();
            
        var requestTimeout = Timeout;
        if (requestTimeout != null)
        {
            request.Timeout = (int) requestTimeout.Value.TotalMilliseconds;
        }
        request.Referer = Referer;
        request.CookieContainer.Add(Cookies);
        return Execute(request, postData);
    }

    private string Execute(HttpWebRequest request, string postData)
    {
        var requestProxy = Proxy;
        if (requestProxy != null)
        {
            if(Log.IsDebugEnabled)
            {
                Log.Debug($@"Proxy is set: using proxy {requestProxy}, url {request.RequestUri}");
            }
            request.Proxy = requestProxy;
        }
            
        if (request.Method != "GET" && !string.IsNullOrEmpty(postData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Executing POST request (method != GET and postData is not empty), writing post data to request stream");
            }
            // The body must be written to the request stream before GetResponse is called.
            var postBytes = Encoding.ASCII.GetBytes(postData);
            using var requestStream = request.GetRequestStream();
            requestStream.Write(postBytes, 0, postBytes.Length);
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Executing {request.Method} request with timeout {request.Timeout} to {request.RequestUri}");
        }
            
        // The response and its stream are disposed when the method ends. The body is read in full
        // before the status is checked, so EnsureSuccess may still discard it.
        using var response = (HttpWebResponse) request.GetResponse();
        using var responseStream = response.GetResponseStream();
        var result = string.Empty;
        if(responseStream != null)
        {
            var responseBytes = responseStream.ReadToEnd() ?? new byte[0];
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"StatusCode: {response.StatusCode}, contentLength: {responseBytes.Length}");
            }
            result = Encoding.UTF8.GetString(responseBytes);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Result {result.Length} bytes");
            }
        }
        else
        {
            Log.Warn($@"StatusCode: {response.StatusCode}");
        }
            
        EnsureSuccess(response);
        return result;
    }

    private static void EnsureSuccess(HttpWebResponse response)
    {
        // Only 200 counts as success. Any other status that GetResponse returns without throwing,
        // such as 201 or 204, becomes an ArgumentException carrying the status and its
        // description.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            throw new ArgumentException($"Communication failure. StatusCode: {response.StatusCode} StatusDescription: {response.StatusDescription}");
        }
    }
}
