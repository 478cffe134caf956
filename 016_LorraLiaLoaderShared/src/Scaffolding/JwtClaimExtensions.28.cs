/*
 * Looks up the license and hwid claim values on a parsed JWT by the claim names declared below,
 * using a GetOrDefault helper over the token's claims.
 */
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions
{
    public static string GetLicenseClaim(this JwtSecurityToken securityToken)
    {
        var result = securityToken.Claims.GetOrDefault(LicenseClaimName);
        return result;
    }
    
    public static string GetHwidClaim(this JwtSecurityToken securityToken)
    {
        var result = securityToken.Claims.GetOrDefault(HwidClaimName);
        return result;
    }
    
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";
}
