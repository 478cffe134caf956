/*
 * Sends HTTP GET and form-encoded POST requests on a background scheduler and returns each
 * response body as a string through an observable. Get and Post check their arguments, then queue
 * GetInternal or PostInternal. Those build an HttpWebRequest from the shared mutable settings
 * (agent, headers, referer, cookies, timeout) and pass it to SendRequest. SendRequest applies the
 * proxy, writes any POST body, reads the response as UTF-8 and fails on any status other than 200.
 * The settings are read when the queued work runs, not when Get or Post is called, and nothing
 * locks them.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class ConfigurableHttpClient : IHttpClient
{
    private static readonly IFluentLog Log = typeof(ConfigurableHttpClient).PrepareLogger();

    private static readonly string DefaultUserAgent = "application/x-www-form-urlencoded";

    /// <summary>
    /// Turns the POST parameter collection into the request body string.
    /// </summary>
    private readonly IConverter<NameValueCollection, string> queryBuilder;
    private string userAgent = DefaultUserAgent;
    /// <summary>
    /// The Cookies and CustomHeaders setters replace null with an empty collection, so the request
    /// builders can add these without null checks.
    /// </summary>
    private CookieCollection cookies = new();
    private WebHeaderCollection customHeaders = new();
    private string referer;
    private TimeSpan? timeout;
    private IWebProxy proxy;

    public ConfigurableHttpClient(IConverter<NameValueCollection, string> queryBuilder)
    {
        Guard.ArgumentNotNull(queryBuilder, "queryBuilder");
        this.queryBuilder = queryBuilder;
    }

    public CookieCollection Cookies
    {
        get => cookies;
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

    /// <summary>
    /// Goes through a new System.Net.Http.HttpClient and uses none of the configured properties
    /// (agent, headers, cookies, referer, timeout, proxy).
    /// </summary>
    public IObservable<System.IO.Stream> GetStreamAsync(Uri uri)
    {
        Guard.ArgumentNotNull(uri, "uri");
        var httpClient = new System.Net.Http.HttpClient();
        return httpClient.GetStreamAsync(uri).ToObservable();
    }

    public IObservable<string> Post(string url, NameValueCollection parameters)
    {
        Guard.ArgumentNotNullOrEmpty(() => url);
        Guard.ArgumentNotNull(parameters, "parameters");

        // Observable.Start runs the blocking request on the thread pool as soon as Post is called,
        // not on subscription. It caches the single result or exception for every subscriber.
        return Observable.Start(() => { return PostInternal(url, parameters); }, Scheduler.Default);
    }

    public IObservable<string> Get(string url)
    {
        Guard.ArgumentNotNullOrEmpty(() => url);

        return Observable.Start(() => { return GetInternal(url); }, Scheduler.Default);
    }

    private string GetInternal(string url)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Getting response for {url} via GET method");
        } 
        var httpWebRequest = WebRequest.CreateHttp(url);
        httpWebRequest.UserAgent = UserAgent;
        httpWebRequest.Headers.Add(CustomHeaders);
        httpWebRequest.Referer = Referer;
        // Each request gets a fresh container seeded with a copy of Cookies, so cookies the server
        // sets are not written back to the Cookies property.
        httpWebRequest.CookieContainer = new CookieContainer();
        httpWebRequest.CookieContainer.Add(Cookies);
        var requestTimeout = Timeout;
        if (requestTimeout.HasValue)
        {
            // Converts the TimeSpan to the whole milliseconds HttpWebRequest expects, for example
            // 30 seconds becomes 30000.
            httpWebRequest.Timeout = (int)requestTimeout.Value.TotalMilliseconds;
        }

        httpWebRequest.Method = "GET";
        return SendRequest(httpWebRequest, string.Empty);
    }

    private string PostInternal(string url, NameValueCollection parameters)
    {
        var queryString = queryBuilder.Convert(parameters);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Getting response for {url} via POST method, content: {queryString}");
        } 
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Parameters: {queryString.SplitTrim('&').DumpToString()}");
        }

        var httpWebRequest = WebRequest.CreateHttp(url);
        httpWebRequest.CookieContainer = new CookieContainer();
        var requestTimeout = Timeout;
        if (requestTimeout.HasValue)
        {
            httpWebRequest.Timeout = (int)requestTimeout.Value.TotalMilliseconds;
        }
        // POST sets redirects and gzip/deflate decompression explicitly, while GET keeps the
        // request defaults.
        httpWebRequest.AllowAutoRedirect = true;
        httpWebRequest.UserAgent = UserAgent;
        httpWebRequest.Referer = Referer;
        httpWebRequest.CookieContainer.Add(Cookies);
        httpWebRequest.Headers.Add(CustomHeaders);
        httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        httpWebRequest.Method = "POST";
        httpWebRequest.ContentType = "application/x-www-form-urlencoded";
        return SendRequest(httpWebRequest, queryString);
    }

    private string SendRequest(HttpWebRequest request, string body)
    {
        var requestProxy = Proxy;
        if (requestProxy != null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Applying proxy: {requestProxy} for WebRequest {request.RequestUri}");
            } 
            request.Proxy = requestProxy;
        }

        // A GET, or a POST whose converted parameters are empty, sends no body. The body is
        // ASCII-encoded.
        if (request.Method == "POST" && !string.IsNullOrEmpty(body))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Applying query string to request body");
            } 
            var bytes = System.Text.Encoding.ASCII.GetBytes(body);
            using var requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sending {request.Method} WebRequest (timeout: {request.Timeout}), uri: {request.RequestUri}");
        } 
        // GetResponse itself throws WebException for error statuses such as 404 or 500. Those
        // calls never reach EnsureSuccess.
        using var httpWebResponse = (HttpWebResponse)request.GetResponse();
        using var responseStream = httpWebResponse.GetResponseStream();
        var text = string.Empty;
        if (responseStream != null)
        {
            var array = responseStream.ReadToEnd() ?? Array.Empty<byte>();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Got response {httpWebResponse.StatusCode}, content-length: {array.Length}");
            } 
            text = System.Text.Encoding.UTF8.GetString(array);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Body length: {text.Length}");
            }
        }
        else
        {
            Log.Warn($"Unexpected rsponse stream: {httpWebResponse.StatusCode}");
        }
        // The body is read and logged before the status check, so a non-200 response still
        // produces its logs before the exception discards the text.
        EnsureSuccess(httpWebResponse);
        return text;
    }

    private static void EnsureSuccess(HttpWebResponse response)
    {
        // Only exactly 200 passes. A completed 201 or 204, for example, throws ArgumentException
        // carrying the status code and description.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            var s = $"({response.StatusCode}) Domain error:{response.StatusDescription}";
            throw new ArgumentException(s);
        }
    }
}
