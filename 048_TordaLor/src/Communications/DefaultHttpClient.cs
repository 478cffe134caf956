/*
 * Sends GET and form-encoded POST requests built from a shared set of client settings and returns
 * each response body as text through an observable. Get and Post check their arguments and hand
 * the work to Observable.Start. Its lambda builds an HttpWebRequest from the current cookies,
 * headers, referer, user agent and timeout. GetResponse then applies the proxy, writes any body,
 * reads the reply as UTF-8 and rejects any status other than 200. The settings are plain fields
 * read when the request runs, so changing them affects later requests. GetStreamAsync instead uses
 * a new HttpClient without these settings.
 */
#region

using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

#endregion

namespace TordaLor.Communications;

internal sealed class DefaultHttpClient : IHttpClient
{
    private const string DefaultUserAgent = "POE.Overlay";

    /// <summary>
    /// Turns the POST data into the body string, which is also written to the debug log.
    /// </summary>
    private readonly IConverter<NameValueCollection, string> dataConverter;
    private static readonly IFluentLog Log = typeof(DefaultHttpClient).PrepareLogger();
    private TimeSpan? timeout;
    private string referer;
    private IWebProxy proxy;
    private CookieCollection cookies = new();
    private WebHeaderCollection customHeaders = new();
    private string userAgent = DefaultUserAgent;

    public DefaultHttpClient(IConverter<NameValueCollection, string> dataConverter)
    {
        Guard.ArgumentNotNull(dataConverter, nameof(dataConverter));

        this.dataConverter = dataConverter;
    }

    public CookieCollection Cookies
    {
        get => cookies;
        // Null becomes an empty collection, so request building can add the cookies without a null
        // check. CustomHeaders below follows the same rule.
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

    public IObservable<System.IO.Stream> GetStreamAsync(Uri uri)
    {
        Guard.ArgumentNotNull(uri, nameof(uri));
            
        var client = new System.Net.Http.HttpClient();
        return client.GetStreamAsync(uri).ToObservable();
    }

    public IObservable<string> Post(string uri, NameValueCollection data)
    {
        Guard.ArgumentNotNullOrEmpty(uri, nameof(uri));
        Guard.ArgumentNotNull(data, nameof(data));

        // Observable.Start runs PostInternal on the default scheduler at call time and replays its
        // single string or exception to each subscriber.
        return Observable.Start(() => PostInternal(uri, data));
    }

    public IObservable<string> Get(string uri)
    {
        Guard.ArgumentNotNullOrEmpty(uri, nameof(uri));

        return Observable.Start(() => GetInternal(uri));
    }

    private string GetInternal(string uri)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"GET {uri}...");
        }

        var request = WebRequest.CreateHttp(uri);
        // Each request gets a new container filled from Cookies. Cookies the server sets land in
        // that container, which is dropped afterwards, so the Cookies property is not updated.
        request.CookieContainer = new CookieContainer();
        request.CookieContainer.Add(Cookies);
        request.Headers.Add(CustomHeaders);
        request.Referer = Referer;
        request.UserAgent = UserAgent;
        if (Timeout.HasValue)
        {
            // Fractional milliseconds are cut off, so 1.5 s gives 1500. With no value set, the
            // request keeps its own default timeout.
            request.Timeout = (int) Timeout.Value.TotalMilliseconds;
        }

        request.Method = "GET";
        // An empty body means GetResponse writes nothing to the request stream.
        return GetResponse(request, string.Empty);
    }

    private string PostInternal(string uri, NameValueCollection data)
    {
        // With a query-string converter, a=1 and b="x y" become "a=1&b=x+y".
        var bodyContent = dataConverter.Convert(data);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"POST {uri} with data={bodyContent}");
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Items={bodyContent.SplitTrim('&').DumpToString()}");
        }

        var request = WebRequest.CreateHttp(uri);
        request.CookieContainer = new CookieContainer();
        request.CookieContainer.Add(Cookies);
        request.Headers.Add(CustomHeaders);
        request.Referer = Referer;
        request.UserAgent = UserAgent;
        request.AllowAutoRedirect = true;
        if (Timeout.HasValue)
        {
            request.Timeout = (int) Timeout.Value.TotalMilliseconds;
        }

        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.ContentType = "application/x-www-form-urlencoded";
            
        request.Method = "POST";
        return GetResponse(request, bodyContent);
    }

    private string GetResponse(HttpWebRequest request, string bodyContent = null)
    {
        if (proxy != null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Using proxy: {proxy}, url: {request.RequestUri}");
            }
            request.Proxy = proxy;
        }

        // The body has to be written before GetResponse sends the request. ASCII encoding turns
        // any non-ASCII character into '?', so the converter's URL-encoding is what keeps form
        // data intact.
        if (request.Method != "GET" && !string.IsNullOrEmpty(bodyContent))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Writing data to http request body");
            }
            var byteBody = System.Text.Encoding.ASCII.GetBytes(bodyContent);
            using (var postStream = request.GetRequestStream())
            {
                postStream.Write(byteBody, 0, byteBody.Length);
            }
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Executing {request.Method} request with timeout={request.Timeout}, url={request.RequestUri}");
        }
        // Both the response and its stream are disposed once the result string is built.
        using (var response = (HttpWebResponse) request.GetResponse())
        using (var responseStream = response.GetResponseStream())
        {
            var result = string.Empty;
            if (responseStream != null)
            {
                // A null read is replaced by an empty array, which gives an empty string result.
                var responseBody = responseStream.ReadToEnd() ?? new byte[0];
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Got response with StatusCode={response.StatusCode}, bodyLength={responseBody.Length}");
                }
                result = System.Text.Encoding.UTF8.GetString(responseBody);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Converted bytes body to string, length={result.Length}");
                }
            }
            else
            {
                Log.Warn($"Response body is empty, StatusCode={response.StatusCode}");
            }

            // The status is checked only after the body is read, so a reply other than 200 throws
            // and its body is discarded.
            VerifyResponse(response);
            return result;
        }
    }

    private static void VerifyResponse(HttpWebResponse response)
    {
        if (response.StatusCode == HttpStatusCode.OK)
        {
            return;
        }

        // Any status other than 200 ends here, for example 204 No Content or a redirect that was
        // not followed. The exception reaches subscribers as OnError.
        throw new ArgumentException($"Failed to get data from web service, StatusCode={response.StatusCode}, StatusDescription={response.StatusDescription}");
    }
}
