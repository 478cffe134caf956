/*
 * Reads the license and HWID values from a parsed JWT. Each getter takes the first claim of its
 * type and throws InvalidOperationException, naming the token Id, when the token has none.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtExtensions
{
    public const string LicenseClaim = "license";
    public const string HwidClaim = "hwid";

    public static string GetLicenseClaim(this JwtSecurityToken token)
    {
        // Claim types are matched exactly. If the token holds several license claims, only the
        // first one counts.
        var claim = token.Claims.FirstOrDefault(x => x.Type == LicenseClaim);
        if (claim == null)
        {
            throw new InvalidOperationException($"Security token with Id {token.Id} does not contains license claim");
        }

        return claim.Value;
    }

    public static string GetHwidClaim(this JwtSecurityToken token)
    {
        var claim = token.Claims.FirstOrDefault(x => x.Type == HwidClaim);
        if (claim == null)
        {
            throw new InvalidOperationException($"Security token with Id {token.Id} does not contain HWID");
        }

        return claim.Value;
    }
}
