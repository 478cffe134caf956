/*
 * Reads the license and hwid claims from a parsed JWT payload by their claim names.
 */
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtExtensions
{
    public const string LicenseClaim = "license";
        
    public const string HwidClaim = "hwid";

    [CanBeNull]
    public static string GetLicense([NotNull] this JwtSecurityToken token)
    {
        // A missing claim, or a claim whose value is not a string, gives null.
        return token.Payload.GetValueOrDefault(LicenseClaim) as string;
    }
        
    [CanBeNull]
    public static string GetHwid([NotNull] this JwtSecurityToken token)
    {
        return token.Payload.GetValueOrDefault(HwidClaim) as string;
    }
}
