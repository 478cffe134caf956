/*
 * Reads the license and hwid claims from a parsed JWT. Each getter returns the first claim of the
 * matching type, or throws InvalidOperationException when the token has none, so a missing claim
 * never comes back as null.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions
{
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";

    public static string GetLicenseClaim(this JwtSecurityToken This)
    {
        var license = This.Claims.FirstOrDefault(x => x.Type == LicenseClaimName);
        if (license == null)
        {
            throw new InvalidOperationException("License claim not found in Jwt token");    
        }

        return license.Value;
    }
    
    public static string GetHwidClaim(this JwtSecurityToken This)
    {
        var license = This.Claims.FirstOrDefault(x => x.Type == HwidClaimName);
        if (license == null)
        {
            throw new InvalidOperationException("HWID claim not found in Jwt token");    
        }

        return license.Value;
    }
}
