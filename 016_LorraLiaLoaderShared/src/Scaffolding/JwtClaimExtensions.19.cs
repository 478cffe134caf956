/*
 * Looks up the license and hardware-id claims of a parsed JWT by claim type.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HardwareIdClaimName = "hwid";

        public static string GetHardwareId(this JwtSecurityToken jwtSecurityToken)
        {
            // Takes the first claim whose type matches exactly, case-sensitive, and returns null
            // when no such claim exists.
            return jwtSecurityToken.Claims.FirstOrDefault(x => x.Type == HardwareIdClaimName)?.Value;
        }

        public static string GetLicense(this JwtSecurityToken jwtSecurityToken)
        {
            return jwtSecurityToken.Claims.FirstOrDefault(x => x.Type == LicenseClaimName)?.Value;
        }
    }
}
