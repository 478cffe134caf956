/*
 * Fixed key strings for a license value and an hwid value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public static class LicenseTokenConstants
    {
        public const string License = "license";
        public const string Hwid = "hwid";
    }
}
