/*
 * Reads the "hwid" and "license" claims from a JWT through FindString, so the token must carry its
 * claims under exactly these type names.
 */
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string HwidClaimName = "hwid";
        public const string LicenseClaimName = "license";

        public static string GetHwidClaim(this JwtSecurityToken token) => token.Claims.FindString(HwidClaimName);

        public static string GetLicenseClaim(this JwtSecurityToken token) => token.Claims.FindString(LicenseClaimName);
    }
}
