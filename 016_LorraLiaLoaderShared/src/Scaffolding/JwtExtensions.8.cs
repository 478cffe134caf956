using System.Collections.Immutable;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Reads single claims out of a parsed token by their agreed names.
    /// </summary>
    public static class JwtExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicenseClaim(this JwtSecurityToken securityToken)
        {
            // Single throws when the claim is absent or repeated, so a token must carry exactly
            // one license claim.
            return securityToken.Claims.Single(x => x.Type == LicenseClaimName).Value;
        }
        
        public static string GetHwidClaim(this JwtSecurityToken securityToken)
        {
            // Same rule as above: exactly one hwid claim, or this throws.
            return securityToken.Claims.Single(x => x.Type == HwidClaimName).Value;
        }
    }
}
