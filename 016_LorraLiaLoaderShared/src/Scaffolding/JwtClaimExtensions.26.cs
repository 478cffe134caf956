/*
 * Defines two public string constants; as consts, their values are copied into callers at compile
 * time.
 */
namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";
    }
}
