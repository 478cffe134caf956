/*
 * Provides an HTTP client whose Get and Post return observables, each running a blocking
 * HttpWebRequest through Observable.Start after checking its arguments. Cookies, custom headers,
 * referer, user agent, timeout and proxy are held as shared settings. GetInternal or PostInternal
 * copies them onto every new request, and both hand the request to ExecuteRequest. ExecuteRequest
 * applies the proxy, writes any body, decodes the response as UTF-8 and throws unless the status
 * is OK. Post bodies come from the injected query converter. GetStreamAsync takes a separate route
 * through a fresh HttpClient and does not use these settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class ObservableHttpClient : IHttpClient
{
    private static readonly IFluentLog Log = typeof(ObservableHttpClient).PrepareLogger();
    private static readonly string DefaultUserAgent = ResourceStrings.Lookup(11512);
    private readonly IConverter<NameValueCollection, string> queryConverter;
    private CookieCollection cookies = new();
    private WebHeaderCollection customHeaders = new();
    private string userAgent = DefaultUserAgent;
    /// <summary>
    /// Null leaves each request at HttpWebRequest's own default timeout.
    /// </summary>
    private TimeSpan? timeout;
    private string referer;
    private IWebProxy proxy;

    public ObservableHttpClient(IConverter<NameValueCollection, string> queryConverter)
    {
        Guard.ArgumentNotNull(queryConverter, ResourceStrings.Lookup(14983));
        this.queryConverter = queryConverter;
    }

    public CookieCollection Cookies
    {
        get => cookies;
        // Null resets to an empty collection, so CookieContainer.Add in the request builders
        // always receives a collection.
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
        // Null resets to an empty collection, so Headers.Add in the request builders always
        // receives one.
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
        Guard.ArgumentNotNull(uri, ResourceStrings.Lookup(14676));
        var client = new HttpClient();
        return client.GetStreamAsync(uri).ToObservable();
    }

    public IObservable<string> Post(string url, NameValueCollection parameters)
    {
        Guard.ArgumentNotNullOrEmpty(() => url);
        Guard.ArgumentNotNull(parameters, ResourceStrings.Lookup(14650));
        // Observable.Start runs the blocking call on the default scheduler and delivers the single
        // result string, or the thrown exception, through the observable. Settings are read when
        // the work runs, not when Post is called.
        return Observable.Start(() => PostInternal(url, parameters));
    }

    public IObservable<string> Get(string url)
    {
        Guard.ArgumentNotNullOrEmpty(() => url);
        return Observable.Start(() => GetInternal(url));
    }

    private string GetInternal(string url)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.Lookup(14643) + url + ResourceStrings.Lookup(14608));
        }

        var request = WebRequest.CreateHttp(url);
        // Every request gets a new container filled from Cookies, so cookies the server sets stay
        // in that container and are not copied back into Cookies.
        request.CookieContainer = new CookieContainer();
        request.CookieContainer.Add(Cookies);
        request.Headers.Add(CustomHeaders);
        request.Referer = Referer;
        request.UserAgent = UserAgent;
        var requestTimeout = Timeout;
        if (requestTimeout != null)
        {
            // For example, 2.5 seconds becomes 2500; the cast drops any fractional milliseconds.
            request.Timeout = (int) requestTimeout.Value.TotalMilliseconds;
        }

        request.Method = ResourceStrings.Lookup(14600);
        // With an empty body, ExecuteRequest never opens a request stream on this path.
        return ExecuteRequest(request, string.Empty);
    }

    private string PostInternal(string url, NameValueCollection parameters)
    {
        var postData = queryConverter.Convert(parameters);
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.Lookup(14751) + url + ResourceStrings.Lookup(8887) + postData);
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.Lookup(11132) + postData.SplitTrim('&').DumpToString());
        }

        var request = WebRequest.CreateHttp(url);
        request.CookieContainer = new CookieContainer();
        request.CookieContainer.Add(Cookies);
        request.Headers.Add(CustomHeaders);
        request.Referer = Referer;
        request.UserAgent = UserAgent;
        // Automatic redirects and gzip/deflate decompression are set only on this path, not in
        // GetInternal.
        request.AllowAutoRedirect = true;
        var requestTimeout = Timeout;
        if (requestTimeout != null)
        {
            request.Timeout = (int) requestTimeout.Value.TotalMilliseconds;
        }

        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.ContentType = ResourceStrings.Lookup(10367);
        request.Method = ResourceStrings.Lookup(11081);
        return ExecuteRequest(request, postData);
    }

    private string ExecuteRequest(HttpWebRequest request, string postData)
    {
        var requestProxy = Proxy;
        if (requestProxy != null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"{ResourceStrings.Lookup(10406)}{requestProxy}{ResourceStrings.Lookup(12116)}{request.RequestUri}{ResourceStrings.Lookup(12097)}");
            }

            request.Proxy = requestProxy;
        }

        // A body is written only when the method matches this resource string and postData is
        // non-empty. It has to be written before GetResponse sends the request.
        if (request.Method == ResourceStrings.Lookup(12103))
        {
            if (!string.IsNullOrEmpty(postData))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.Lookup(12095));
                }

                var postBytes = Encoding.ASCII.GetBytes(postData);
                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(postBytes, 0, postBytes.Length);
                }
            }
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"{ResourceStrings.Lookup(12042)}{request.Method}{ResourceStrings.Lookup(12284)}{request.Timeout}{ResourceStrings.Lookup(12233)}{request.RequestUri}");
        }

        using var response = (HttpWebResponse) request.GetResponse();
        using var responseStream = response.GetResponseStream();
        var result = string.Empty;
        if (responseStream != null)
        {
            // A null read result is treated as an empty array, so the length log and decoding
            // below still work.
            var responseBytes = responseStream.ReadToEnd() ?? new byte[0];
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"{ResourceStrings.Lookup(12230)}{response.StatusCode}{ResourceStrings.Lookup(12189)}{responseBytes.Length}");
            }

            // The bytes are always decoded as UTF-8, whatever charset the response declares.
            result = Encoding.UTF8.GetString(responseBytes);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"{ResourceStrings.Lookup(11889)}{result.Length}");
            }
        }
        else
        {
            // With no stream, result stays empty, but the status check below still runs.
            Log.Warn($@"{ResourceStrings.Lookup(11827)}{response.StatusCode}");
        }

        // The check runs after the body is read and logged. On a failing status the decoded text
        // is discarded and only the exception reaches the subscriber.
        EnsureSuccess(response);
        return result;
    }

    private static void EnsureSuccess(HttpWebResponse response)
    {
        // Only 200 passes. Any other status that GetResponse returns without throwing, for example
        // 204, reaches the ArgumentException.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            return;
        }

        throw new ArgumentException($@"{ResourceStrings.Lookup(11690)}{response.StatusCode}{ResourceStrings.Lookup(11654)}{response.StatusDescription}{ResourceStrings.Lookup(11387)}");
    }
}
