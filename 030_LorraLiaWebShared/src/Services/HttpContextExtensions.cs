/*
 * Helpers that read the request's culture and the client IP. The culture comes from a CultureInfo
 * feature and falls back to the invariant culture. The IP is chosen in this order: a parsable
 * CF-Connecting-IP header, then the connection's remote address, and, only when that address is
 * null, the first X-Forwarded-For or X-Original-For value that parses.
 */
using System;
using System.Globalization;
using System.Net;
using Microsoft.AspNetCore.Http;

namespace LorraLia.Web.Shared.Services;

public static class HttpContextExtensions
{
    public static CultureInfo GetLocale(this HttpContext context)
    {
        return context.Features.Get<CultureInfo>() ?? CultureInfo.InvariantCulture;
    }

    public static CultureInfo GetLocale(this IHttpContextAccessor accessor)
    {
        return accessor.HttpContext?.GetLocale() ?? CultureInfo.InvariantCulture;
    }
    
    public static IPAddress GetUserIp(this HttpContext context)
    {
        if (context.Request.Headers.TryGetValue("CF-Connecting-IP", out var cloudFlareHeaders))
        {
            // Only the first header value is tried; if it does not parse, lookup falls through to
            // the connection address.
            var cfipheader = cloudFlareHeaders[0];
            if (IPAddress.TryParse(cfipheader, out var result))
            {
                return result;
            }
        }
        
        var userIp = context.Connection.RemoteIpAddress;
        // The forwarding headers are consulted only when there is no connection address, so a
        // present remote address takes priority over them.
        if (userIp == null)
        {

            if (context.Request.Headers.TryGetValue("X-Forwarded-For", out var forwardedHeaders))
            {
                var xffProxyIp = forwardedHeaders[0];
                if (IPAddress.TryParse(xffProxyIp, out var result))
                {
                    return result;
                }
            }

            if (context.Request.Headers.TryGetValue("X-Original-For", out var originalForwardedHeaders))
            {
                var xffProxyIp = originalForwardedHeaders[0];
                if (IPAddress.TryParse(xffProxyIp, out var result))
                {
                    return result;
                }
            }
        }

        // Reached with null only when the remote address is null and neither forwarding header
        // holds a parsable first value.
        return userIp ?? throw new ArgumentException($"Could not find User IP for context {context}");
    }
}
