/*
 * Sends HTTP GET and form-encoded POST requests through HttpWebRequest and returns the response
 * body as a UTF-8 string in a single-value observable. Get and Post check their arguments and
 * queue RunGet or RunPost on the default Rx scheduler. Each of those builds a request from the
 * shared settings (user agent, referer, cookies, custom headers, timeout) and hands it to
 * RunRequest, which applies the proxy, writes any POST body, reads the response and rejects
 * statuses other than 200. POST data comes from the injected converter, which turns a
 * NameValueCollection into a query string. Settings are read when the scheduled work runs, not
 * when Get or Post is called.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class HttpClientAdapter : IHttpClient
{
    private static readonly IFluentLog Log = typeof(HttpClientAdapter).PrepareLogger();

    private static readonly string DefaultUserAgent = "DEFAULT_USER_AGENT";

    /// <summary>
    /// Turns POST data into the string that is both sent as the request body and logged; RunPost
    /// splits this result on '&amp;' for its debug dump.
    /// </summary>
    private readonly IConverter<NameValueCollection, string> nameValueCollectionToStringConverter;

    private CookieCollection cookies = new CookieCollection();

    private WebHeaderCollection customHeaders = new WebHeaderCollection();

    public HttpClientAdapter(IConverter<NameValueCollection, string> nameValueCollectionToStringConverter)
    {
        Guard.ArgumentNotNull(nameValueCollectionToStringConverter, nameof(nameValueCollectionToStringConverter));

        this.nameValueCollectionToStringConverter = nameValueCollectionToStringConverter;
    }

    public CookieCollection Cookies
    {
        get => cookies;
        // The setter maps null to an empty collection, so Cookies is never null and assigning null
        // clears the cookies.
        set => cookies = value ?? new CookieCollection();
    }

    /// <summary>
    /// Null leaves the HttpWebRequest default timeout in place; a value is sent as whole
    /// milliseconds, e.g. 30 seconds becomes 30000.
    /// </summary>
    public TimeSpan? Timeout { get; set; }

    public WebHeaderCollection CustomHeaders
    {
        get => customHeaders;
        // Null becomes an empty collection, so request.Headers.Add(CustomHeaders) in RunGet and
        // RunPost always has a collection to copy.
        set => customHeaders = value ?? new WebHeaderCollection();
    }

    public string Referer { get; set; }

    public string UserAgent { get; set; } = DefaultUserAgent;

    public IWebProxy Proxy { get; set; }

    public IObservable<Stream> GetStreamAsync(Uri address)
    {
        Guard.ArgumentNotNull(address, nameof(address));

        // Each call uses a fresh HttpClient and applies none of this adapter's cookies, headers,
        // user agent, referer, proxy or timeout.
        var httpClient = new System.Net.Http.HttpClient();
        return httpClient.GetStreamAsync(address).ToObservable();
    }

    public IObservable<string> Post(string address, NameValueCollection data)
    {
        Guard.ArgumentNotNullOrEmpty(address, nameof(address));
        Guard.ArgumentNotNull(data, nameof(data));

        // Observable.Start runs RunPost on a pool thread; the observable emits the body once and
        // completes, or carries any exception thrown by the request as OnError.
        return Observable.Start(() => RunPost(address, data), Scheduler.Default);
    }

    public IObservable<string> Get(string address)
    {
        Guard.ArgumentNotNullOrEmpty(address, nameof(address));

        return Observable.Start(() => RunGet(address), Scheduler.Default);
    }

    private string RunGet(string address)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[HttpClient] Performing GET request: {address}");
        }

        var request = WebRequest.CreateHttp(address);

        if (UserAgent != null)
        {
            request.UserAgent = UserAgent;
        }

        if (Referer != null)
        {
            request.Referer = Referer;
        }

        // Each request gets a new container filled from Cookies, so cookies set by the server are
        // not written back into the Cookies collection.
        request.CookieContainer = new CookieContainer();

        if (Cookies != null)
        {
            request.CookieContainer.Add(Cookies);
        }

        // Copies every custom header into this request only; CustomHeaders itself is left
        // unchanged.
        request.Headers.Add(CustomHeaders);

        var timeout = Timeout;
        if (timeout != null)
        {
            request.Timeout = (int) timeout.Value.TotalMilliseconds;
        }

        request.Method = "GET";
        // GET passes an empty body, which RunRequest never writes because it sends data only for
        // POST.
        return RunRequest(request, string.Empty);
    }

    private string RunPost(string address, NameValueCollection data)
    {
        // Converted once, before logging, so the logged string and the sent body are the same.
        var queryString = nameValueCollectionToStringConverter.Convert(data);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[HttpClient] Performing POST request: {address}, data: {queryString}");
        }

        if (Log.IsDebugEnabled)
        {
            // Splitting at '&' puts each form field on its own line in the debug log.
            Log.Debug($"[HttpClient] Post Data: \n{queryString.SplitTrim('&').DumpToString()}");
        }

        var request = WebRequest.CreateHttp(address);
        if (UserAgent != null)
        {
            request.UserAgent = UserAgent;
        }

        if (Referer != null)
        {
            request.Referer = Referer;
        }

        request.CookieContainer = new CookieContainer();

        if (Cookies != null)
        {
            request.CookieContainer.Add(Cookies);
        }
            
        request.AllowAutoRedirect = true;
        request.Headers.Add(CustomHeaders);
        // Only POST asks for gzip/deflate decompression; GET responses are read as delivered.
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

        var timeout = Timeout;
        if (timeout != null)
        {
            request.Timeout = (int)timeout.Value.TotalMilliseconds;
        }
            
        // Matches the name=value&name=value body produced by the converter.
        request.ContentType = "application/x-www-form-urlencoded";
        request.Method = "POST";

        return RunRequest(request, queryString);
    }

    private string RunRequest(HttpWebRequest request, string postData)
    {
        if (Proxy != null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[HttpClient] Using proxy {Proxy} (address: {request.RequestUri})");
            }

            request.Proxy = Proxy;
        }

        // An empty POST body is not written, so no request stream is opened.
        if (request.Method == "POST" && !string.IsNullOrEmpty(postData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("[HttpClient] Writing POST request data");
            }

            // The body is encoded as ASCII; the converter URL-encodes the values, which keeps them
            // within ASCII.
            var bytes = System.Text.Encoding.ASCII.GetBytes(postData);
            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(bytes, 0, bytes.Length);
            }
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[HttpClient] Receiving response (method: {request.Method}, timeout: {request.Timeout}, address: {request.RequestUri})");
        }

        // GetResponse itself throws WebException for error statuses such as 404 or 500, so those
        // never reach ValidateResponse.
        using (var rawResponse = request.GetResponse())
        {
            var response = (HttpWebResponse)rawResponse;
            using (var stream = response.GetResponseStream())
            {
                var result = string.Empty;
                if (stream != null)
                {
                    // A null result from ReadToEnd is treated as an empty body.
                    var responseBytes = stream.ReadToEnd() ?? new byte[0];
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[HttpClient] Response Status: {response.StatusCode}, content size: {responseBytes.Length}");
                    }

                    result = System.Text.Encoding.UTF8.GetString(responseBytes);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[HttpClient] Transformed to string: length {result.Length}");
                    }
                }
                else
                {
                    Log.Warn($"[HttpClient][Warn] Response stream was null, status: {response.StatusCode}");
                }

                // Validation runs after the body has been read and logged, so a response other
                // than 200 is still logged before it becomes an exception.
                ValidateResponse(response);
                return result;
            }
        }
    }

    /// <summary>
    /// Accepts only 200 OK. Any other status that gets this far, e.g. 204 No Content, throws
    /// ArgumentException with the status and its description. That exception reaches callers as
    /// OnError on the observable from Get or Post.
    /// </summary>
    private static void ValidateResponse(HttpWebResponse httpWebResponse)
    {
        if (httpWebResponse.StatusCode == HttpStatusCode.OK)
        {
            return;
        }

        throw new ArgumentException($"StatusCode: {httpWebResponse.StatusCode}, Description: {httpWebResponse.StatusDescription}");
    }
}
