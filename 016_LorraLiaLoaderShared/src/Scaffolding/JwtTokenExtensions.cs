/*
 * Reads the user name and device id claims from a JWT. Single throws InvalidOperationException
 * when the claim type is missing or appears more than once.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtTokenExtensions
{
    public static string GetUsername(this JwtSecurityToken token)
    {
        return token.Claims.Single(x => x.Type == ClaimTypes.NameIdentifier).Value;
    }
        
    public static string GetMachineId(this JwtSecurityToken token)
    {
        return token.Claims.Single(x => x.Type == "DeviceId").Value;
    }
}
