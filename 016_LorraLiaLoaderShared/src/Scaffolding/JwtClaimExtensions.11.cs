/*
 * Reads the license and hwid claim values from a JWT; Single throws if the token has no claim, or
 * several, of that type.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions {
    public const string LicenseClaim = "license";
    public const string HwidClaim = "hwid";

    public static string GetLicenseClaim(this JwtSecurityToken token) => token.Claims.Single(x => x.Type == LicenseClaim).Value; 
    
    public static string GetHwidClaim(this JwtSecurityToken token) => token.Claims.Single(x => x.Type == HwidClaim).Value; 
}
