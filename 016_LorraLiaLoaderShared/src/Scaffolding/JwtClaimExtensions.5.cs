using System;
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicenseClaim(this JwtSecurityToken securityToken)
        {
            // The indexer throws when the claim is absent; a present claim is turned into a string
            // whatever its JSON type.
            return Convert.ToString(securityToken.Payload[LicenseClaimName]);
        }
        
        public static string GetHwidClaim(this JwtSecurityToken securityToken)
        {
            // Same rule as the licence claim: the "hwid" claim must exist in the payload.
            return Convert.ToString(securityToken.Payload[HwidClaimName]);
        }
    }
}
