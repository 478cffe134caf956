using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// The claim lookups return the first matching claim, or null when the token has none.
    /// </summary>
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";

        public static string GetLicenseClaim(this JwtSecurityToken token) => token.Claims.FirstOrDefault(x => x.Type == "license")
            ?.Value;

        public static string GetHwidClaim(this JwtSecurityToken token) => token.Claims.FirstOrDefault(x => x.Type == "hwid")
            ?.Value;
    }
}
