/*
 * Reads the first "license" or "hwid" claim from a parsed JWT, and gives null when the token has
 * no claim of that type.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding;
 
public static class JwtExtensions
    {
        public const string LicenseClaimType = "license";
        public const string HwidClaimType = "hwid";

        [CanBeNull]
        public static string GetLicenseClaim(this JwtSecurityToken securityToken)
        {
            // The type match is ordinal and case-sensitive; if several claims share the type, only
            // the first in claim order is returned.
            return securityToken.Claims.FirstOrDefault(x => string.Equals(x.Type, LicenseClaimType))?.Value;
        }
        
        [CanBeNull]
        public static string GetHwidClaim(this JwtSecurityToken securityToken)
        {
            return securityToken.Claims.FirstOrDefault(x => string.Equals(x.Type, HwidClaimType))?.Value;
        }
    }
