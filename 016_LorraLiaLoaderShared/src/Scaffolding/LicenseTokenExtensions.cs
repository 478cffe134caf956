using System.IdentityModel.Tokens.Jwt;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseTokenExtensions
{
    public const string LicenseClaim = "license";
    public const string HardwareIdClaim = "hwid";

    /// <summary>
    /// Payload indexing throws KeyNotFoundException when the claim is absent; a present non-string
    /// value yields null.
    /// </summary>
    public static string GetLicenseClaim(this JwtSecurityToken token)
    {
        return token.Payload[LicenseClaim] as string;
    }

    public static string GetHardwareIdClaim(this JwtSecurityToken token)
    {
        return token.Payload[HardwareIdClaim] as string;
    }
}
