using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Reads the license and hardware id claims from a parsed access token payload.
    /// </summary>
    public static class JwtClaimExtensions 
    {
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";

        /// <summary>
        /// Yields null when the claim value is null; the payload indexer itself throws if the key
        /// is missing.
        /// </summary>
        public static string GetLicense(this JwtSecurityToken token)
        {
            return token.Payload[LicenseClaim]?.ToString();
        }
        
        public static string GetHwid(this JwtSecurityToken token)
        {
            return token.Payload[HwidClaim]?.ToString();
        }
    }
}
