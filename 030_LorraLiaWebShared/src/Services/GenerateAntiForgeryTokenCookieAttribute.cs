/*
 * Result filter for controllers or actions. Before each result executes, it generates antiforgery
 * tokens and appends the request token as a cookie that is not HttpOnly, so page script can read
 * it.
 */
using System;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;

namespace LorraLia.Web.Shared.Services;

/// <summary>
/// https://docs.microsoft.com/en-us/aspnet/core/security/anti-request-forgery?view=aspnetcore-3.1#javascript
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class GenerateAntiForgeryTokenCookieAttribute : ResultFilterAttribute
{
    public override void OnResultExecuting(ResultExecutingContext context)
    {
        var antiforgery = (IAntiforgery?) context.HttpContext.RequestServices.GetService(typeof(IAntiforgery));
        // GetAndStoreTokens also writes the antiforgery cookie token to the response; the extra
        // cookie appended below carries the separate request token.
        var tokens = antiforgery!.GetAndStoreTokens(context.HttpContext);
        context.HttpContext.Response.Cookies.Append(
            "LorraLia.Web-XSRF-TOKEN",
            tokens.RequestToken!,
            new CookieOptions() { HttpOnly = false });
    }

    public override void OnResultExecuted(ResultExecutedContext context)
    {
    }
}
