/*
 * Reads the license and hardware id claims from a JWT payload and returns null when a claim is
 * absent; a present claim that isn't a string makes the cast throw.
 */
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaim = "license";
        public const string HardwareIdClaim = "hwid";

        [DebuggerStepThrough]
        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            return token.Payload.TryGetValue(LicenseClaim, out var value) ? (string) value : null;
        }

        [DebuggerStepThrough]
        public static string GetHardwareIdClaim(this JwtSecurityToken token)
        {
            return token.Payload.TryGetValue(HardwareIdClaim, out var value) ? (string) value : null;
        }
    }
}
