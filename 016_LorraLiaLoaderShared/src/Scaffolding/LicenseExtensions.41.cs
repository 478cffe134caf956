/*
 * Exposes eight static read-only strings; being readonly, they can be assigned only in their
 * declarations or in a static constructor of this class.
 */
namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string LicenseFieldName1;
        public static readonly string LicenseFieldName2;
        public static readonly string LicenseFieldName3;
        public static readonly string LicenseFieldName4;
        public static readonly string LicenseFieldName5;
        public static readonly string LicenseFieldName6;
        public static readonly string LicenseFieldName7;
        public static readonly string LicenseFieldName8;
    }
}
