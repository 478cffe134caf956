/*
 * Reads the license and hwid claims from a parsed JWT by claim type. Each returns the value of the
 * first matching claim, or null when the token has none.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtTokenExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            return token.Claims.FirstOrDefault(x => x.Type == LicenseClaimName)?.Value;
        }
        
        public static string GetHwidClaim(this JwtSecurityToken token)
        {
            return token.Claims.FirstOrDefault(x => x.Type == HwidClaimName)?.Value;
        }
    }
}
