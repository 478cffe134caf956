/*
 * Reads the license and hwid claims from a JWT. Each getter returns the value of the first claim
 * of that type, or null when the token has none.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimType = "license";
        public const string HwidClaimType = "hwid";

        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            return (string)token.Claims.FirstOrDefault(x => x.Type == LicenseClaimType)?.Value;
        }

        public static string GetHwidClaim(this JwtSecurityToken token)
        {
            return (string)token.Claims.FirstOrDefault(x => x.Type == HwidClaimType)?.Value;
        }
    }
}
