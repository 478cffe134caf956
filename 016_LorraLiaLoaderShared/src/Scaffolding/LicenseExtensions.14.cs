/*
 * Holds eight static read-only string fields named for license fields. Because they are readonly,
 * only a static initializer or a static constructor of this class can assign them.
 */
namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string LicenseFieldOne;
        public static readonly string LicenseFieldTwo;
        public static readonly string LicenseFieldThree;
        public static readonly string LicenseFieldFour;
        public static readonly string LicenseFieldFive;
        public static readonly string LicenseFieldSix;
        public static readonly string LicenseFieldSeven;
        public static readonly string LicenseFieldEight;
    }
}
