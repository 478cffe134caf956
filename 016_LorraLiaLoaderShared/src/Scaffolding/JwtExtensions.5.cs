/*
 * Reads the "license" and "hwid" claims from a parsed JWT's payload as strings.
 */
using System.IdentityModel.Tokens.Jwt;
using LorraLia.Loader.Shared.Api;
using Microsoft.IdentityModel.Tokens;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtExtensions
    {
        public const string LicenseClaim = "license";
        
        public const string HwidClaim = "hwid";

        public static string ReadLicenseClaim(this JwtSecurityToken token)
        {
            // The payload indexer throws KeyNotFoundException when the claim is absent, and the
            // cast throws if the claim is not a string.
            return (string)token.Payload[LicenseClaim];
        }

        public static string ReadHwidClaim(this JwtSecurityToken token)
        {
            return (string)token.Payload[HwidClaim];
        }
    }
}
