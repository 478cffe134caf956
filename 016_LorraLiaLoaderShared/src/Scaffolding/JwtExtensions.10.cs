/*
 * Pulls the value of the first "license" or "hwid" claim from a parsed JWT and returns null when
 * the token has no claim of that type. The type match is exact and case-sensitive.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicenseClaim(this JwtSecurityToken jwtToken) => 
            jwtToken.Claims.FirstOrDefault(x => x.Type == LicenseClaimName)?.Value;

        public static string GetHwidClaim(this JwtSecurityToken jwtToken) => 
            jwtToken.Claims.FirstOrDefault(x => x.Type == HwidClaimName)?.Value;
    }
}
