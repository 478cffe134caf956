/*
 * Reads the license and hwid claims from a parsed JWT by claim name. Both names are public
 * constants, so whatever writes those claims must use the same strings.
 */
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicense(this JwtSecurityToken token)
        {
            return token.GetClaimValue(LicenseClaimName);
        }
        
        public static string GetHwid(this JwtSecurityToken token)
        {
            return token.GetClaimValue(HwidClaimName);
        }
    }
}
