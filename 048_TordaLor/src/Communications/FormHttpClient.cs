/*
 * Sends HTTP GET and form-encoded POST requests and returns the response bodies as observables.
 * The cookie, header, referer, user agent, timeout and proxy properties are shared mutable state
 * that is read each time a request is built, so changing them affects later requests. Get and Post
 * run DoGet or DoPost on Scheduler.Default, and both build an HttpWebRequest and hand it to
 * PerformRequest. PerformRequest attaches the proxy, writes any body, reads the response as text
 * and rejects any status other than 200. GetStreamAsync goes through a plain HttpClient and uses
 * none of the configured settings.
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
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class FormHttpClient : IHttpClient
{
    private static readonly IFluentLog Log = typeof(FormHttpClient).PrepareLogger();
    /// <summary>
    /// Initial value of userAgent, sent with every request until UserAgent is given another value.
    /// </summary>
    private static readonly string DefaultUserAgent = @"Unified POE Tools (2.10) by lansaLio/ALVAZA#6450 (https://poestack.hateoas.ovh)";

    /// <summary>
    /// Builds the POST body from the parameters; with QueryStringConverter, a=1 and b=x become
    /// "a=1&amp;b=x".
    /// </summary>
    private readonly IConverter<NameValueCollection, string> urlEncodedContentConverter;
    private TimeSpan? timeout;
    private string referer;
    private IWebProxy webProxy;
    private CookieCollection cookies = new CookieCollection();
    private WebHeaderCollection headers = new WebHeaderCollection();
    private string userAgent = DefaultUserAgent;

    public FormHttpClient(IConverter<NameValueCollection, string> urlEncodedContentConverter)
    {
        Guard.ArgumentNotNull(urlEncodedContentConverter, nameof(urlEncodedContentConverter));

        this.urlEncodedContentConverter = urlEncodedContentConverter;
    }

    public CookieCollection Cookies
    {
        get => cookies;
        // A null assignment is replaced by an empty collection, so DoGet and DoPost can add it to
        // the CookieContainer without checking for null.
        set => cookies = value ?? new CookieCollection();
    }

    public TimeSpan? Timeout
    {
        get => timeout;
        set => timeout = value;
    }

    public WebHeaderCollection CustomHeaders
    {
        get => headers;
        // A null assignment becomes an empty collection, so Headers.Add in DoGet and DoPost always
        // receives a collection.
        set => headers = value ?? new WebHeaderCollection();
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
        get => webProxy;
        set => webProxy = value;
    }

    /// <summary>
    /// The request starts when this method is called, not on subscription, and the fresh HttpClient
    /// sends no configured cookies, headers, proxy, timeout or user agent.
    /// </summary>
    public IObservable<Stream> GetStreamAsync(Uri url)
    {
        Guard.ArgumentNotNull(url, nameof(url));

        var client = new HttpClient();
        return client.GetStreamAsync(url).ToObservable();
    }

    public IObservable<string> Post(string url, NameValueCollection parameters)
    {
        Guard.ArgumentNotNullOrEmpty(url, nameof(url));
        Guard.ArgumentNotNull(parameters, nameof(parameters));

        // Observable.Start begins DoPost at once on the default scheduler, and an exception thrown
        // there reaches subscribers as OnError.
        return Observable.Start(() => DoPost(url, parameters), Scheduler.Default);
    }

    public IObservable<string> Get(string url)
    {
        Guard.ArgumentNotNullOrEmpty(url, nameof(url));

        return Observable.Start(() => DoGet(url), Scheduler.Default);
    }

    private string DoGet(string url)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Executing GET request to ""{url}""");
        }

        var httpRequest = WebRequest.CreateHttp(url);
        // Each request gets a new container filled from the Cookies property.
        httpRequest.CookieContainer = new CookieContainer();
        httpRequest.CookieContainer.Add(Cookies);
        httpRequest.Headers.Add(CustomHeaders);
        httpRequest.Referer = Referer;
        httpRequest.UserAgent = UserAgent;
        if (Timeout != null)
        {
            // The cast truncates to whole milliseconds, e.g. 1.5 s gives 1500; when Timeout is
            // null the request keeps its own default.
            httpRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
        }
        httpRequest.Method = "GET";

        // GET sends no body, and PerformRequest skips body writing for GET in any case.
        return PerformRequest(httpRequest, string.Empty);
    }

    private string DoPost(string url, NameValueCollection parameters)
    {
        var bodyPayload = urlEncodedContentConverter.Convert(parameters);

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Executing POST request to ""{url}"" with body {bodyPayload}");
        }

        if (Log.IsDebugEnabled)
        {
            // Splitting on '&' logs each "key=value" pair as its own entry.
            Log.Debug($"Payload:{bodyPayload.SplitTrim('&').DumpToString()}");
        }

        var httpRequest = WebRequest.CreateHttp(url);
        if (Timeout != null)
        {
            httpRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
        }
        httpRequest.CookieContainer = new CookieContainer();
        httpRequest.AllowAutoRedirect = true;
        // Responses compressed with gzip or deflate are decompressed before PerformRequest reads
        // them.
        httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        httpRequest.Method = "POST";
        httpRequest.Headers.Add(CustomHeaders);
        httpRequest.CookieContainer.Add(Cookies);
        httpRequest.ContentType = "application/x-www-form-urlencoded";
        httpRequest.Referer = Referer;
        httpRequest.UserAgent = UserAgent;

        return PerformRequest(httpRequest, bodyPayload);
    }

    private string PerformRequest(HttpWebRequest httpRequest, string bodyPayload)
    {
        // Proxy is read once, so the null check and the assignment use the same value.
        var proxy = Proxy; 
        if (proxy != null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Setting proxy to {proxy} on request {httpRequest.RequestUri}");
            }
            httpRequest.Proxy = proxy;
        }

        if (httpRequest.Method != "GET")
        {
            // An empty payload opens no request stream, so a POST with no parameters goes out
            // without a body.
            if (!string.IsNullOrEmpty(bodyPayload))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Got non empty body payload, writing it");
                }
                // ASCII gives one byte per character, so "a=1" is written as 3 bytes.
                var bs = Encoding.ASCII.GetBytes(bodyPayload);
                // Disposing the request stream at the end of this block finishes the body before
                // GetResponse sends the request.
                using var requestStream = httpRequest.GetRequestStream();
                requestStream.Write(bs, 0, bs.Length);
            }
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Executing {httpRequest.Method} request with timeout {httpRequest.Timeout}ms to {httpRequest.RequestUri}");
        }
        // GetResponse blocks until headers arrive and throws WebException for error statuses such
        // as 404 or 500, so those never reach CheckHttpResult.
        using var httpResponse = (HttpWebResponse)httpRequest.GetResponse();

        using var responseStream = httpResponse.GetResponseStream();
        var result = string.Empty;
        if (responseStream != null)
        {
            // A null byte array is treated as empty, and the bytes are decoded as UTF-8 whatever
            // charset the response declares.
            var content = responseStream.ReadToEnd() ?? new byte[0];
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Received response from {httpResponse.StatusCode} with length {content.Length}");
            }
            result = Encoding.UTF8.GetString(content);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Received response with body length {result.Length}");
            }
        }
        else
        {
            // With no stream the result stays empty, but the status check still runs.
            Log.Warn($"Got received response with empty stream, response code {httpResponse.StatusCode}");
        }

        // The check comes after the body is read, so its length is already logged when a non-200
        // response is rejected.
        CheckHttpResult(httpResponse);

        return result;
    }

    private static void CheckHttpResult(HttpWebResponse httpResponse)
    {
        // Only exactly 200 passes; for example, 201 or 204 throw ArgumentException, which
        // subscribers see as OnError.
        if (httpResponse.StatusCode != HttpStatusCode.OK)
        {
            throw new ArgumentException($"Failed to send request, code: {httpResponse.StatusCode}, description: {httpResponse.StatusDescription}.");
        }
    }
}
