using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace TordaLor.Communications;

/// <summary>
/// An HTTP client whose requests carry the configured cookies, headers, referer, user agent and proxy.
/// </summary>
public interface IHttpClient
{
    CookieCollection Cookies { get; set; }

    TimeSpan? Timeout { get; set; }

    WebHeaderCollection CustomHeaders { get; set; }

    string Referer { get; set; }

    string UserAgent { get; set; }

    IWebProxy Proxy { get; set; }

    IObservable<Stream> GetStreamAsync(Uri url);

    IObservable<string> Post(string url, NameValueCollection data);

    IObservable<string> Get(string url);
}
