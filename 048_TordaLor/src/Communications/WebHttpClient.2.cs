/*
 * Performs GET and POST requests with HttpWebRequest on Scheduler.Default and returns each
 * response body as an observable string. The cookies, headers, referer, user agent, timeout and
 * proxy set on the instance are copied into every GET and POST request. A POST body comes from the
 * injected converter as a form-encoded string. PerformActualWebRequest is shared by both verbs: it
 * writes any body, reads the response as UTF-8, and throws unless the status is 200.
 * GetStreamAsync uses a separate shared HttpClient and none of these settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using HttpClient = System.Net.Http.HttpClient;

namespace TordaLor.Communications
{
    internal sealed class WebHttpClient : IHttpClient
    {
        private static readonly IFluentLog Log = typeof(WebHttpClient).PrepareLogger();
        /// <summary>
        /// Read once per process from the configured application's product name. UserAgent starts
        /// with this value until a caller changes it.
        /// </summary>
        private static readonly string DefaultUserAgent = new ConfiguredApplication().ProductName;

        private static readonly HttpClient StreamHttpClient = new HttpClient();
        
        /// <summary>
        /// Turns the POST NameValueCollection into the request body string, which is sent as
        /// application/x-www-form-urlencoded.
        /// </summary>
        private readonly IConverter<NameValueCollection, string> converter;

        private CookieCollection backingCookies = new CookieCollection();
        private WebHeaderCollection backingCustomHeaders = new();
        private TimeSpan? backingTimeout;
        private string backingReferer;
        private string backingUserAgent = DefaultUserAgent;
        private IWebProxy backingProxy;
        
        public WebHttpClient(IConverter<NameValueCollection, string> converter)
        {
            Guard.ArgumentNotNull(converter, nameof(converter));

            this.converter = converter;
        }

        public CookieCollection Cookies
        {
            get => backingCookies;
            // Assigning null stores an empty collection, so request building can always add
            // Cookies without a null check. CustomHeaders follows the same rule below.
            set => backingCookies = value ?? new CookieCollection();
        }

        public TimeSpan? Timeout { get => backingTimeout; set => backingTimeout = value; }

        public WebHeaderCollection CustomHeaders
        {
            get => backingCustomHeaders;
            set => backingCustomHeaders = value ?? new WebHeaderCollection();
        }

        public string Referer
        {
            get => backingReferer;
            set => backingReferer = value;
        }

        public string UserAgent
        {
            get => backingUserAgent;
            set => backingUserAgent = value;
        }

        public IWebProxy Proxy { get => backingProxy; set => backingProxy = value; }

        public IObservable<Stream> GetStreamAsync(Uri requestUri)
        {
            Guard.ArgumentNotNull(requestUri, nameof(requestUri));

            // Goes through the static HttpClient, so cookies, custom headers, timeout, proxy and
            // user agent on this instance are not applied.
            return StreamHttpClient.GetStreamAsync(requestUri).ToObservable();
        }

        public IObservable<string> Post(string requestUri, NameValueCollection requestBody)
        {
            Guard.ArgumentNotNullOrEmpty(() => requestUri);
            Guard.ArgumentNotNull(requestBody, nameof(requestBody));
            
            // The request runs on Scheduler.Default. The observable yields the body once, or
            // reports any exception from the request or validation as an error.
            return Observable.Start(() => PostHttpInternal(requestUri, requestBody), Scheduler.Default); 
        }

        public IObservable<string> Get(string requestUri)
        {
            Guard.ArgumentNotNullOrEmpty(() => requestUri);
            
            return Observable.Start(() => GetHttpInternal(requestUri), Scheduler.Default); 
        }
        
        private string GetHttpInternal(string requestUri)
        {
            if (Log.IsDebugEnabled) {Log.Debug($"[HttpClient.GET] Performing HTTP GET request(url: {requestUri})");}
            
            var request = WebRequest.CreateHttp(requestUri);
            
            request.UserAgent = UserAgent;
            // A fresh container is built for each request and filled from Cookies. Cookies set by
            // the server stay in this local container and are not copied back to Cookies.
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(Cookies);
            request.Referer = Referer;
            request.Headers.Add(CustomHeaders);

            if (Timeout != null)
            {
                // Converted to whole milliseconds, so 30 seconds becomes 30000. When Timeout is
                // null, HttpWebRequest keeps its own default.
                request.Timeout = (int)Timeout.Value.TotalMilliseconds;
            }

            request.Method = "GET";
            // An empty body means PerformActualWebRequest writes nothing to the request stream for
            // GET.
            return PerformActualWebRequest(request, string.Empty);
        }
        
        private string PostHttpInternal(string requestUri, NameValueCollection requestBody)
        {
            var formEncodedData = converter.Convert(requestBody);
            
            if (Log.IsDebugEnabled) {Log.Debug($"[HttpClient.POST] Performing POST request(url: {requestUri}, data:[{formEncodedData}]");}
            if (Log.IsDebugEnabled) {Log.Debug($"[HttpClient.POST] Form data:\n{formEncodedData.SplitTrim('&').DumpToString()}");}

            var request = WebRequest.CreateHttp(requestUri);
            
            // Only POST requests enable gzip/deflate decompression and explicit redirect
            // following. GET leaves these at HttpWebRequest defaults.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.AllowAutoRedirect = true;
            request.ContentType = "application/x-www-form-urlencoded";
            
            request.UserAgent = UserAgent;
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(Cookies);
            request.Referer = Referer;
            request.Headers.Add(CustomHeaders);

            if (Timeout != null)
            {
                request.Timeout = (int)Timeout.Value.TotalMilliseconds;
            }

            request.Method = "POST";
            return PerformActualWebRequest(request, formEncodedData);
        }
        
        private string PerformActualWebRequest(HttpWebRequest request, string requestContents)
        {
            if (Proxy != null)
            {
                if (Log.IsDebugEnabled) {Log.Debug($"[PerformActualWebRequest] Setting proxy {Proxy} for request {request.RequestUri}");}
                request.Proxy = Proxy;
            }
            
            // A body is written only for non-GET methods with non-empty content. It is encoded as
            // ASCII, which matches the percent-encoded values that the form encoding produces.
            if (request.Method != "GET" && !string.IsNullOrEmpty(requestContents))
            {
                if (Log.IsDebugEnabled) {Log.Debug("[PerformActualWebRequest] Starting POST data encoding");}
                var bodyBytes = System.Text.Encoding.ASCII.GetBytes(requestContents);
                using (var requestStream = request.GetRequestStream()) {
                    requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                }
            }

            if (Log.IsDebugEnabled) {Log.Debug($"[PerformActualWebRequest] Method:{request.Method} Timeout: {request.Timeout} url:{request.RequestUri}");}
                
            // For HttpWebRequest, GetResponse itself throws a WebException on 4xx and 5xx
            // statuses, so those never reach ValidateWebResponse.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var responseStream = response.GetResponseStream())
            {
                var result = string.Empty;
                if (responseStream != null)
                {
                    // The null fallback means a null read result is treated as zero bytes and
                    // decodes to an empty string.
                    var responseRawData = responseStream.ReadToEnd() ?? new byte[0];
                    if (Log.IsDebugEnabled) {Log.Debug($"[PerformActualWebRequest] Response received[{response.StatusCode}], {responseRawData.Length} bytes");}
                        
                    // Always decoded as UTF-8, whatever charset the response declares.
                    result = System.Text.Encoding.UTF8.GetString(responseRawData);
                    if (Log.IsDebugEnabled) {Log.Debug($"[PerformActualWebRequest] Body received(length: {result.Length})");}
                }
                else
                {
                    Log.Warn($"[PerformActualWebRequest] Response did not have any data[{response.StatusCode}]");
                }
                
                // Validation runs after the body has been read and logged. For a non-200 status
                // the body is still discarded, because the exception replaces the return value.
                ValidateWebResponse(response);
                    
                return result;
            }
        }

        private static void ValidateWebResponse(HttpWebResponse response)
        {
            // Only exactly 200 passes. Other success codes such as 201 or 204 also throw here.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return;
            }
                
            var exceptionMessage = $"[PerformActualWebRequest] Request failed with code {response.StatusCode} ({response.StatusDescription})";
            throw new ArgumentException(exceptionMessage);
        }
    }
}
