namespace LorraLia.Loader.Shared.Scaffolding
{
    using System.IdentityModel.Tokens.Jwt;

    public static class TokenClaimExtensions
    {
        public const string LicenseClaimName = "license";

        public const string HwidClaimName = "hwid";

        public static string GetLicenseClaim(this JwtSecurityToken token)
        {
            // Throws when the claim is absent, and the cast throws when the claim is not a string.
            return (string) token.Payload[LicenseClaimName];
        }

        public static string GetHwidClaim(this JwtSecurityToken token)
        {
            return (string) token.Payload[HwidClaimName];
        }
    }
}
