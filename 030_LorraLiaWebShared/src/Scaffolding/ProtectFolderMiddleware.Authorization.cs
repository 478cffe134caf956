using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using LorraLia.Loader.Shared.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;

namespace LorraLia.Web.Shared.Scaffolding;

/// <summary>
/// Decides whether a request to the protected folder may pass: a signed-in user in one of the
/// roles, or Basic credentials of such a user. Requests outside the folder or host always pass.
/// </summary>
public sealed partial class ProtectFolderMiddleware<T>
{
    private readonly ProtectFolderOptions options;

    public ProtectFolderMiddleware(ProtectFolderOptions options)
    {
        this.options = options;
    }

    /// <summary>
    /// Null lets the request through; missing or wrong credentials ask for Basic authentication,
    /// and a user outside the roles is forbidden.
    /// </summary>
    private async Task<(bool shouldForceGetUrl, bool shouldChallenge, string headerValue)?> CheckAuthorization(HttpContext httpContext)
    {
        var request = httpContext.Request;
        if (!string.IsNullOrEmpty(options.Path) && !request.Path.StartsWithSegments(options.Path, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        if (!string.IsNullOrEmpty(options.Host) && !string.Equals(request.Host.Host, options.Host, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        if (httpContext.User?.Identity?.IsAuthenticated == true && IsInRole(httpContext.User.IsInRole))
        {
            return null;
        }

        var challenge = $"Basic realm=\"{options.Realm ?? options.Path ?? "protected"}\"";
        if (!AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var header) ||
            !string.Equals(header.Scheme, "Basic", StringComparison.OrdinalIgnoreCase) ||
            string.IsNullOrEmpty(header.Parameter))
        {
            return (false, true, challenge);
        }

        string userName;
        string password;
        try
        {
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter));
            var separator = credentials.IndexOf(':');
            if (separator <= 0)
            {
                return (false, true, challenge);
            }

            userName = credentials[..separator];
            password = credentials[(separator + 1)..];
        }
        catch (FormatException)
        {
            return (false, true, challenge);
        }

        var userManager = httpContext.RequestServices.GetRequiredService<UserManager<T>>();
        var processor = httpContext.RequestServices.GetRequiredService<ICryptoTransformProcessor>();
        var user = await userManager.FindByNameAsync(userName);
        if (!await userManager.CheckPasswordAsync(user, password, processor))
        {
            return (false, true, challenge);
        }

        var roles = await userManager.GetRolesAsync(user);
        return IsInRole(x => roles.Contains(x, StringComparer.OrdinalIgnoreCase)) ? null : (false, false, null);
    }

    private bool IsInRole(Func<string, bool> isInRole)
    {
        return options.Roles == null || options.Roles.Length == 0 || options.Roles.Any(isInRole);
    }
}
