/*
 * Two shared string constants, named for license and hwid keys.
 */
namespace LorraLia.Loader.Shared.Api
{
    public static class LoaderKeys
    {
        public const string LicenseKey = "license";
        public const string HwidKey = "hwid";
    }
}
