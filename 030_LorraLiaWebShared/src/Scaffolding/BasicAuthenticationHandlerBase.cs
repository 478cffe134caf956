/*
 * Abstract base for Basic authentication handlers on ASP.NET Core's AuthenticationHandler with
 * plain scheme options. Its constructor only forwards its arguments, so subclasses must still
 * implement HandleAuthenticateAsync.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace LorraLia.Web.Shared.Scaffolding;

public abstract class BasicAuthenticationHandlerBase : AuthenticationHandler<AuthenticationSchemeOptions>
{
    protected BasicAuthenticationHandlerBase(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder) : base(options, logger, encoder)
    {
    }
}
