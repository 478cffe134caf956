/*
 * Reads the license and hwid claim values from a parsed JWT.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions
{
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";

    public static string GetLicenseClaim(this JwtSecurityToken token)
    {
        // Single throws InvalidOperationException if the claim is absent or appears more than
        // once.
        return token.Claims.Single(x => x.Type == LicenseClaimName).Value;
    }

    public static string GetHwidClaim(this JwtSecurityToken token)
    {
        return token.Claims.Single(x => x.Type == HwidClaimName).Value;
    }
}
