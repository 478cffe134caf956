/*
 * Reads the license and hwid claim values out of a parsed JWT, matching each claim by its type
 * name.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions
{
    public const string LicenseClaimKey = "license";
    public const string HwidClaimKey = "hwid";

    public static string GetLicenseClaim(this JwtSecurityToken securityToken)
    {
        // Single throws unless exactly one claim has this type, so a missing or repeated claim
        // fails instead of returning null.
        var value = securityToken.Claims.Single(x => x.Type == LicenseClaimKey).Value;
        return value;
    }
    
    public static string GetHwidClaim(this JwtSecurityToken securityToken)
    {
        var value = securityToken.Claims.Single(x => x.Type == HwidClaimKey).Value;
        return value;
    }
}
