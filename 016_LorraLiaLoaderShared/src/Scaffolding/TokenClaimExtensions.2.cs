/*
 * Pulls the license and hwid claim values out of a parsed JWT by claim type.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class TokenClaimExtensions
    {
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";

        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            // Takes the first claim whose type matches exactly (ordinal ==) and returns null when
            // there is no such claim; the hwid lookup below works the same way.
            return token.Claims.FirstOrDefault(x => x.Type == LicenseClaim)?.Value;
        }

        public static string GetHwidClaim(this JwtSecurityToken token)
        {
            return token.Claims.FirstOrDefault(x => x.Type == HwidClaim)?.Value;
        }
    }
}
