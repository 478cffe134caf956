/*
 * Reads the license and hardware-id claims from a parsed JWT by claim type.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using TordaLor;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtExtensions
{
    public const string LicenseKey = "license";
    public const string HwidKey = "hwid";
        
    public static string GetLicense(this JwtSecurityToken token)
    {
        // Returns the first claim of that type, or null when the token has none.
        return token.Claims.FirstOrDefault(x => x.Type == LicenseKey)?.Value;
    }

    public static string GetHwid(this JwtSecurityToken token)
    {
        return token.Claims.FirstOrDefault(x => x.Type == HwidKey)?.Value;
    }
}
