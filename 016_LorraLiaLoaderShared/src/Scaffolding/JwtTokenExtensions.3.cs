/*
 * Reads the license and hardware-id claims from a parsed JWT. Each getter returns the value of the
 * first claim whose type matches exactly and case-sensitively, or null when none does.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtTokenExtensions
{
    public const string LicenseClaim = "license";

    public const string HardwareIdClaim = "hwid";

    public static string GetLicense(this JwtSecurityToken token)
    {
        return token.Claims.FirstOrDefault(x => x.Type == LicenseClaim)?.Value;
    }

    public static string GetHardwareId(this JwtSecurityToken token)
    {
        return token.Claims.FirstOrDefault(x => x.Type == HardwareIdClaim)?.Value;
    }
}
