/*
 * Shared string constants that name the license and hardware-id entries.
 */
namespace LorraLia.Loader.Shared.Api
{
    public static class LoaderKeys
    {
        public const string LicenseKey = "license";
        public const string HwidKey = "hwid";
    }
}
