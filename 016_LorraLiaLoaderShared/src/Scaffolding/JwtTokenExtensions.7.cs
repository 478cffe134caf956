/*
 * Names two claim types, license and hwid, as shared string constants.
 */
namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtTokenExtensions
    {
        public const string LicenseClaimType = "license";

        public const string HwidClaimType = "hwid";
    }
}
