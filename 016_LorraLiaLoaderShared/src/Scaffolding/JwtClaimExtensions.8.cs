using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaimName = "license";
        public const string HwidClaimName = "hwid";
        
        public static string GetLicenseClaim(this JwtSecurityToken src)
        {
            return src.Payload.TryGetValue(LicenseClaimName, out var value) ? value as string : null;
        }
        
        public static string GetHwidClaim(this JwtSecurityToken src)
        {
            return src.Payload.TryGetValue(HwidClaimName, out var value) ? value as string : null;
        }
    }
}
