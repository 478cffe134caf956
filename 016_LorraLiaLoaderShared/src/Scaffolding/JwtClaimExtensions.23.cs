/*
 * Reads the hwid and license claims out of a parsed JWT. Each method returns the first matching
 * claim's value, or null when the token has no such claim.
 */
using System;
using System.Linq;
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaim = "license";
        public const string HwidClaimName = "hwid";

        public static string GetHardwareIdClaim(this JwtSecurityToken token)
        {
            // The type match is exact and case-sensitive. If the token carries the claim twice,
            // later ones are ignored.
            return token.Claims.FirstOrDefault(x => x.Type == HwidClaimName)?.Value;
        }
        
        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            return token.Claims.FirstOrDefault(x => x.Type == LicenseClaim)?.Value;
        }
    }
}
