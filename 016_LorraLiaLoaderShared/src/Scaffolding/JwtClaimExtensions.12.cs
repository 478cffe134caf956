/*
 * Extension methods that read the "license" and "hwid" claim values out of a parsed JWT.
 */
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions
{
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";

    public static string GetLicenseClaim(this JwtSecurityToken token)
    {
        // Returns the first claim of exactly that type (case-sensitive), or null when the token
        // lacks it.
        return token.Claims.Where(x => x.Type.Equals(LicenseClaimName)).Select(x => x.Value).FirstOrDefault();
    }

    public static string GetHwidClaim(this JwtSecurityToken token)
    {
        return token.Claims.Where(x => x.Type.Equals(HwidClaimName)).Select(x => x.Value).FirstOrDefault();
    }
}
