using System.Linq;
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Claim type names shared by the code that issues tokens and the code that reads them.
    /// </summary>
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";

        /// <summary>
        /// Returns the first matching claim, or null when the token has none.
        /// </summary>
        public static string GetLicense(this JwtSecurityToken token)
        {
            return token.Claims.FirstOrDefault(x => x.Type == LicenseClaimName)?.Value;
        }

        public static string GetHwid(this JwtSecurityToken token)
        {
            return token.Claims.FirstOrDefault(x => x.Type == HwidClaimName)?.Value;
        }
    }
}
