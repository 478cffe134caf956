/*
 * Reads the license and hwid claims from a parsed JWT through TryGetClaimValue, using the claim
 * names held in the two constants.
 */
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            return token.TryGetClaimValue(LicenseClaimName);
        }
        
        public static string GetHwidClaim(this JwtSecurityToken token)
        {
            return token.TryGetClaimValue(HwidClaimName);
        }
    }
}
