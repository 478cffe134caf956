/*
 * Defines the claim names "license" and "hwid" as shared constants.
 */
namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtClaimExtensions
{
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";
}
