/*
 * Names the "license" and "hwid" JWT claim types and reads each one from a token by passing that
 * name to GetClaim.
 */
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";
        
        /// <summary>
        /// Both readers differ only in the claim-type constant handed to GetClaim, so renaming a
        /// constant changes which claim is read.
        /// </summary>
        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            return token.GetClaim(LicenseClaim);
        }
        
        public static string GetHwidClaim(this JwtSecurityToken token)
        {
            return token.GetClaim(HwidClaim);
        }
    }
}
