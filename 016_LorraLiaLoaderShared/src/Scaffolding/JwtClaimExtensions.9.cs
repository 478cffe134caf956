namespace LorraLia.Loader.Shared.Scaffolding;
public static class JwtClaimExtensions
{
    /// <summary>
    /// Both sides match these claim names as exact strings, so renaming one breaks existing tokens.
    /// </summary>
    public const string LicenseClaimName = "license";
    public const string HwidClaimName = "hwid";
}
