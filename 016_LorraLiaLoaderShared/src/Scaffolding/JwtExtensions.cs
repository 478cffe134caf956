/*
 * Reads the "username" and "license" claims from a JWT through TryFindClaim; both can return null,
 * per their CanBeNull marks.
 */
using System.IdentityModel.Tokens.Jwt;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtExtensions
    {
        [CanBeNull]
        public static string FindUsername(this JwtSecurityToken token)
        {
            return token.Claims.TryFindClaim("username");
        }

        [CanBeNull]
        public static string FindLicense(this JwtSecurityToken token)
        {
            return token.Claims.TryFindClaim("license");
        }
    }
}
