/*
 * Central names for the authentication schemes, the authorization policies and one browser
 * authentication property. The legacy desktop scheme is the "Bearer" scheme used by the JWT bearer
 * registration. BrowserCookieScheme is static readonly, not const, so it cannot be used as an
 * attribute argument.
 */
namespace LorraLia.Web.Shared.Authentication;

public static class LorraLiaAuthenticationDefaults
{
    public static readonly string BrowserCookieScheme = "LorraLiaBrowserCookie";

    public const string LegacyDesktopBearerScheme = "Bearer";

    public const string PublicOidcBearerScheme = "OpenIddict.Validation.AspNetCore";

    public const string DesktopLicensingSessionScheme = "DesktopLicensingSession";

    /// <summary>
    /// Key name under which the browser authentication time is stored among authentication
    /// properties.
    /// </summary>
    public const string BrowserAuthenticationTimeProperty = ".lorralia.auth_time";

    public const string BrowserCookiePolicy = "LorraLiaBrowserCookie";

    public const string LegacyDesktopBearerPolicy = "LegacyDesktopBearer";

    public const string PublicOidcBearerPolicy = "PublicOidcBearer";

    public const string DesktopLicensingSessionPolicy = "DesktopLicensingSession";
}
