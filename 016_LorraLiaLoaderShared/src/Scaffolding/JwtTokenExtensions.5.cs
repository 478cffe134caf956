/*
 * Reads the license and hwid claim values from a parsed JWT. Each method returns the value of the
 * first claim of that type, or null when no such claim exists.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtTokenExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";

        public static string ReadLicenseClaim(this JwtSecurityToken token)
        {
            // The claim type match is ordinal and case-sensitive; when several claims share the
            // type, only the first is read.
            return token.Claims.FirstOrDefault(x => x.Type == LicenseClaimName)?.Value;
        }
        
        public static string ReadHwidClaim(this JwtSecurityToken token)
        {
            return token.Claims.FirstOrDefault(x => x.Type == HwidClaimName)?.Value;
        }
    }
}
