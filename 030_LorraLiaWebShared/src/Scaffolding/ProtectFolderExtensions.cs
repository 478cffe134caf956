/*
 * Adds a pipeline step that runs ProtectFolderMiddleware on each request. The next component runs
 * only if the middleware neither started the response nor changed its status from 200.
 */
using LorraLia.Loader.Shared.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace LorraLia.Web.Shared.Scaffolding;

public static class ProtectFolderExtensions
{
    public static IApplicationBuilder UseProtectFolder<T>(this IApplicationBuilder builder, ProtectFolderOptions options) where T : class
    {
        var processor = builder.ApplicationServices.GetRequiredService<ICryptoTransformProcessor>();
        var middleware = new ProtectFolderMiddleware<T>(options);
        // The middleware answers refused requests itself; only requests it left untouched go on.
        return builder.Use(async (context, next) =>
        {
            // A status other than 200 ends the request here, for example the 401 and 403 it sets
            // or the 302 of a redirect.
            await middleware.Invoke(context);
            if (!context.Response.HasStarted && context.Response.StatusCode == StatusCodes.Status200OK)
            {
                await next();
            }
        });
    }
}
