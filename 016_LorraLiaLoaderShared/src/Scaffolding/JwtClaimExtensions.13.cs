/*
 * Reads the value of the license claim or the hwid claim from a parsed JWT, matching the claim
 * type case-insensitively.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";

        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            // First throws InvalidOperationException when no claim matches. When several claims
            // match, the earliest one wins.
            var value = token.Claims.First(x => string.Equals(LicenseClaim, x.Type, StringComparison.OrdinalIgnoreCase)).Value;
            return value;
        }

        public static string GetHwidClaim(this JwtSecurityToken token)
        {
            var value = token.Claims.First(x => string.Equals(HwidClaim, x.Type, StringComparison.OrdinalIgnoreCase)).Value;
            return value;
        }
    }
}
