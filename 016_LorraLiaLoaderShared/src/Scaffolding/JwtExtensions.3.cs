/*
 * Extension methods that read the license and hwid claims from a parsed JWT through GetClaim, each
 * keyed by one of the two constants.
 */
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtExtensions
    {
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";

        public static string GetLicense(this JwtSecurityToken source) => source.GetClaim(LicenseClaim);
        
        public static string GetHwid(this JwtSecurityToken source) => source.GetClaim(HwidClaim);
    }
}
