/*
 * Reads the "license" and "hwid" claim values from a parsed JWT, matching claims by their type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimType = "license";
        public const string HwidClaimType = "hwid";

        public static string ReadLicenseClaim(this JwtSecurityToken jwtSecurityToken)
        {
            // First throws InvalidOperationException when the token has no claim of this type; if
            // several match, the first one's value is returned.
            return jwtSecurityToken.Claims.First(x => x.Type == LicenseClaimType).Value;
        }
        
        public static string ReadHwidClaim(this JwtSecurityToken jwtSecurityToken)
        {
            // The literal "hwid" is the same text as HwidClaimType.
            return jwtSecurityToken.Claims.First(x => x.Type == "hwid").Value;
        }
    }
}
