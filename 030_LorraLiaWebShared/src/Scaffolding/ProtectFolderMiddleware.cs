/*
 * Turns the result of the folder authorization check into a response. A null result leaves the
 * response alone; otherwise the outcome is a redirect or 400 for requests that must be replayed as
 * a plain GET, a 401 challenge, or a 403.
 */
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;

namespace LorraLia.Web.Shared.Scaffolding;

public sealed partial class ProtectFolderMiddleware<T> where T : class
{
    public async Task Invoke(HttpContext httpContext)
    {
        var validationResult = await CheckAuthorization(httpContext);
        if (validationResult == null)
        {
            return;
        }
        // GET requests are redirected to PathBase plus Path with the query dropped, so "/app" and
        // "/docs" give "/app/docs". Any other method gets 400, and an exception while building the
        // redirect gets 500.
        if (validationResult.Value.shouldForceGetUrl)
        {
            try
            {
                if (HttpMethods.IsGet(httpContext.Request.Method))
                {
                    if (httpContext.Request.QueryString.HasValue)
                    {
                        httpContext.Request.QueryString = QueryString.Empty;
                    }
                    var sb = new StringBuilder();
                    sb.Append(httpContext.Request.PathBase);
                    sb.Append(httpContext.Request.Path);
                    httpContext.Response.Redirect(sb.ToString());
                    return;
                }
                httpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }
            catch (Exception)
            {
                httpContext.Response.StatusCode = StatusCodes.Status500InternalServerError;
                return;
            }
        }
        if (validationResult.Value.shouldChallenge)
        {
            // A null header value is sent as an empty WWW-Authenticate header.
            httpContext.Response.Headers[HeaderNames.WWWAuthenticate] = validationResult.Value.headerValue ?? "";
            httpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }
        httpContext.Response.StatusCode = StatusCodes.Status403Forbidden;
    }
}
