/*
 * Extension methods that read caller details from a gRPC ServerCallContext. User name and IP come
 * from the underlying ASP.NET HttpContext, and client version and product come from parsing the
 * user-agent header with ClientVersionHelper. FindClientVersion and FindUserName return null when
 * the value is missing, whereas FindClientProduct and the Get methods throw ArgumentException.
 * WithServerContext calls GetUserIp, and HttpContext.GetUserIp throws when no address is found, so
 * adding this context to a log can throw too.
 */
using System;
using System.Net;
using LorraLia.Loader.Shared;
using LorraLia.Loader.Shared.Api;
using LorraLia.Web.Shared.Services;
using Grpc.Core;
using Microsoft.AspNetCore.Http;
using TordaLor.Logging;

namespace LorraLia.Web.Shared.Scaffolding;

public static class ServerCallContextExtensions
{
    public static IFluentLog WithServerContext(this IFluentLog log, ServerCallContext context)
    {
        return log
            .WithProperty("UserName", context.FindUserName())
            .WithProperty("UserIp", context.GetUserIp());
    }

    public static IPAddress GetUserIp(this ServerCallContext context)
    {
        var httpContext = context.GetHttpContext();
        return httpContext.GetUserIp();
    }

    public static Version FindClientVersion(this ServerCallContext context)
    {
        // The ?. yields null when the request has no user-agent header, and that null is passed on
        // to the parser.
        var userAgent = context.RequestHeaders.Get("user-agent")?.Value;
        return ClientVersionHelper.TryParseUserAgent(userAgent, out var version)
            ? version
            : null;
    }

    public static ClientProduct FindClientProduct(this ServerCallContext context)
    {
        var userAgent = context.RequestHeaders.Get("user-agent")?.Value;
        // Only the product is kept; the parsed version is discarded.
        return ClientVersionHelper.TryParseUserAgent(userAgent, out _, out var clientProduct)
            ? clientProduct
            : throw new ArgumentException("Product-ID was not found in User-Agent header");
    }

    public static Version GetVersionClaim(this ServerCallContext context)
    {
        return context.FindClientVersion() 
               ?? throw new ArgumentException("No version claim was found in gRPC request");
    }
    
    public static string FindUserName(this ServerCallContext context)
    {
        return context.GetHttpContext()
            ?.User?.Identity?.Name;
    }

    public static string GetUserName(this ServerCallContext context)
    {
        return context.FindUserName() 
               ?? throw new ArgumentException("User name not found");
    }
}
