/*
 * Reads the "license" and "hwid" claims from a parsed JWT by claim type.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtTokenExtensions
    {
        /// <summary>
        /// Matched exactly and case-sensitively against each Claim.Type.
        /// </summary>
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            // Takes the first claim of that type if several exist and returns null when none does,
            // so callers must handle a missing claim.
            var claim = token.Claims.FirstOrDefault(x => x.Type == LicenseClaimName);
            return claim?.Value;
        }
        
        public static string GetHwid(this JwtSecurityToken token)
        {
            var claim = token.Claims.FirstOrDefault(x => x.Type == HwidClaimName);
            return claim?.Value;
        }
    }
}
