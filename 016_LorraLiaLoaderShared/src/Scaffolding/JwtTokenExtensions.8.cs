namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Claim names used in the issued token.
    /// </summary>
    public static class JwtTokenExtensions
    {
        /// <summary>
        /// Constants are compiled into callers, so loader and server must be rebuilt together.
        /// </summary>
        public const string LicenseClaimName = "license";
        public const string HardwareIdClaimName = "hwid";
    }
}
