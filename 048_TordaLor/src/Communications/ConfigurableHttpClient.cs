/*
 * Sends GET and POST requests whose settings (cookies, timeout, extra headers, referer, user
 * agent, proxy) are held as mutable state on the instance and copied onto a new HttpWebRequest for
 * every call. Get and Post check their arguments and hand the work to Observable.Start, so the
 * blocking request runs on a scheduler and its text or exception reaches subscribers. Both paths
 * build the request, then ExecuteRequest adds the proxy, writes any form body, decodes the
 * response as UTF-8 and throws unless the status is 200. GetStreamAsync uses a separate HttpClient
 * and applies none of these settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Web;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Guard = TordaLor.Guard;

namespace TordaLor.Communications;

internal sealed class ConfigurableHttpClient : IHttpClient
{
    private static readonly IFluentLog Log = typeof(ConfigurableHttpClient).PrepareLogger();
    private static readonly string DefaultUserAgent = "Mozilla/5.0";

    /// <summary>
    /// Turns the POST payload collection into the form-encoded body string.
    /// </summary>
    private readonly IConverter<NameValueCollection, string> payloadConverter;
    private TimeSpan? timeout;
    private string referer;
    private IWebProxy proxy;
    private CookieCollection cookies = new CookieCollection();
    private WebHeaderCollection customHeaders = new WebHeaderCollection();
    private string userAgent = DefaultUserAgent;

    public ConfigurableHttpClient(IConverter<NameValueCollection, string> payloadConverter)
    {
        Guard.ArgumentNotNull(payloadConverter, nameof(payloadConverter));
        this.payloadConverter = payloadConverter;
    }

    /// <summary>
    /// A null assignment becomes an empty collection, so CookieContainer.Add in the request
    /// builders never receives null.
    /// </summary>
    public CookieCollection Cookies { get => cookies; set => cookies = value ?? new CookieCollection(); }

    public TimeSpan? Timeout { get => timeout; set => timeout = value; }
    /// <summary>
    /// Same null rule as Cookies, so Headers.Add always gets a collection.
    /// </summary>
    public WebHeaderCollection CustomHeaders { get => customHeaders; set => customHeaders = value ?? new WebHeaderCollection(); }
    public string Referer { get => referer; set => referer = value; }
    public string UserAgent { get => userAgent; set => userAgent = value; }
    public IWebProxy Proxy { get => proxy; set => proxy = value; }

    public IObservable<Stream> GetStreamAsync(Uri uri)
    {
        Guard.ArgumentNotNull(uri, nameof(uri));

        // A new HttpClient is created per call, and the configured cookies, headers, proxy and
        // timeout are not used here.
        var webClient = new System.Net.Http.HttpClient();
        return webClient.GetStreamAsync(uri).ToObservable();
    }

    public IObservable<string> Post(string uri, NameValueCollection payload)
    {
        Guard.ArgumentNotNullOrEmpty(uri, nameof(uri));
        Guard.ArgumentNotNull(payload, nameof(payload));

        // Observable.Start runs PostImpl on the default scheduler; the instance settings are read
        // inside that work, not copied at this call.
        return Observable.Start(() => PostImpl(uri, payload));
    }

    public IObservable<string> Get(string uri)
    {
        Guard.ArgumentNotNullOrEmpty(uri, nameof(uri));

        return Observable.Start(() => GetPageImpl(uri));
    }

    private string GetPageImpl(string uri)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"GET request started, url:{uri}");
        }

        var request = (HttpWebRequest)System.Net.HttpWebRequest.Create(uri);
        request.Referer = Referer;
        // A fresh container per request; cookies set by the response stay in it and are not copied
        // back into Cookies.
        request.CookieContainer = new CookieContainer();
        request.UserAgent = UserAgent;
        request.CookieContainer.Add(Cookies);

        var timeout = Timeout;
        if (timeout != null)
        {
            // Milliseconds are truncated to an int, so 2.5 s becomes 2500, and a null Timeout
            // keeps the HttpWebRequest default.
            request.Timeout = (int)timeout.Value.TotalMilliseconds;
        }

        request.Headers.Add(CustomHeaders);
        request.Method = "GET";
        return ExecuteRequest(request, string.Empty);
    }

    private string PostImpl(string uri, NameValueCollection payload)
    {
        // Converted before logging so both debug lines show the exact body that is sent.
        var payloadString = payloadConverter.Convert(payload);

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"POST request started, url:{uri}, payload:{payloadString}");
        }

        if (Log.IsDebugEnabled)
        {
            // Splits the body at '&' to log one name=value pair per entry.
            Log.Debug($"Payload: {payloadString.SplitTrim('&').DumpToString()}");
        }
        var request = (HttpWebRequest)System.Net.HttpWebRequest.Create(uri);
        request.Referer = Referer;
        request.CookieContainer = new CookieContainer();
        request.UserAgent = UserAgent;
        request.CookieContainer.Add(Cookies);

        var timeout = Timeout;
        if (timeout != null)
        {
            request.Timeout = (int)timeout.Value.TotalMilliseconds;
        }

        request.Headers.Add(CustomHeaders);
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.AllowAutoRedirect = true;
        return ExecuteRequest(request, payloadString);
    }

    private string ExecuteRequest(HttpWebRequest request, string payload)
    {
        // Read once into a local so the null check and the assignment see the same value even if
        // Proxy is changed meanwhile.
        var proxy = this.proxy;
        if (proxy != null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Using proxy: {proxy} instead of {request.RequestUri}");
            }
            request.Proxy = proxy;
        }

        // GET passes string.Empty, so only a POST with a non-empty body opens the request stream.
        if (request.Method == "POST" && !string.IsNullOrEmpty(payload))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Fetching request stream");
            }
            // Encoded as ASCII; the using block closes the request stream before GetResponse is
            // called.
            var buffer = System.Text.Encoding.ASCII.GetBytes(payload);
            using (var postStream = request.GetRequestStream())
            {
                postStream.Write(buffer, 0, buffer.Length);
            }
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Fetching response stream, Method: {request.Method}, Timeout: {request.Timeout}, Address: {request.RequestUri}");
        }
        using (var response = (HttpWebResponse)request.GetResponse())
        using (var stream = response.GetResponseStream())
        {
            var result = string.Empty;
            if (stream != null)
            {
                // Reads the whole body into memory; a null result is treated as an empty array.
                var streamResult = stream.ReadToEnd() ?? new byte[0];
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{response.StatusCode}] Response stream received, length:{streamResult.Length}");
                }

                // Decoded as UTF-8 whatever charset the response declares.
                result = System.Text.Encoding.UTF8.GetString(streamResult);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Response stream converted to text, length:{result.Length}");
                }
            }
            else
            {
                Log.Warn($"[{response.StatusCode}] Request is executed, response stream is null");
            }
            // Checked after the body is read and logged, so a non-200 response that GetResponse
            // did not already throw on, such as 204, still fails the observable.
            ThrowUnlessSuccess(response);
            return result;
        }
    }

    private static void ThrowUnlessSuccess(HttpWebResponse response)
    {
        if (response.StatusCode == HttpStatusCode.OK)
        {
            return;
        }
        
        var responseStatusDescriptionMessage = $"{response.StatusCode} ({response.StatusDescription})";
        // For a 204 the message reads "Failed to execute http request - NoContent (No Content)".
        throw new ArgumentException($"Failed to execute http request - {responseStatusDescriptionMessage}");
    }
}
