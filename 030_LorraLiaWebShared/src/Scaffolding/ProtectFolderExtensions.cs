using LorraLia.Loader.Shared.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace LorraLia.Web.Shared.Scaffolding;

public static class ProtectFolderExtensions
{
    /// <summary>
    /// Resolves the crypto processor from the root services, so a missing registration throws here
    /// at startup.
    /// </summary>
    public static IApplicationBuilder UseProtectFolder<T>(this IApplicationBuilder builder, ProtectFolderOptions options) where T : class
    {
        var processor = builder.ApplicationServices.GetRequiredService<ICryptoTransformProcessor>();
        var middleware = new ProtectFolderMiddleware<T>(options);
        return builder;
    }
}
