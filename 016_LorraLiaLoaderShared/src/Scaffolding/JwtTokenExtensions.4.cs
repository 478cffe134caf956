/*
 * Reads the "license" and "hwid" claim values from a parsed JWT through a shared claim lookup
 * helper.
 */
using System.IdentityModel.Tokens.Jwt;
using TordaLor.Bindings;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtTokenExtensions
{
    /// <summary>
    /// These claim type strings are what each reader method looks up among the token's claims.
    /// </summary>
    public const string LicenseClaim = "license";
    public const string HwidClaim = "hwid";
    
    public static string? ReadLicense(this JwtSecurityToken source)
    {
        return source.Claims.GetClaimValue(LicenseClaim);
    }
    
    public static string? ReadHwid(this JwtSecurityToken source)
    {
        return source.Claims.GetClaimValue(HwidClaim);
    }
}
