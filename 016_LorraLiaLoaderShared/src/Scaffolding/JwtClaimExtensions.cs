/*
 * Pulls the license and hwid claim values out of a parsed JWT by claim type.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions
{
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";
        
    public static string GetLicenseClaim(this JwtSecurityToken token)
    {
        // First throws InvalidOperationException when the claim is absent; when the claim appears
        // more than once, the earliest one wins.
        return token.Claims.Select(x => new { x.Type, x.Value }).First(x => x.Type == LicenseClaimName).Value;
    }

    public static string GetHwidClaim(this JwtSecurityToken token)
    {
        return token.Claims.Select(x => new { x.Type, x.Value }).First(x => x.Type == HwidClaimName).Value;
    }
}
