/*
 * Declares eight static read-only key names for license attributes. With no initializer each one
 * reads null, and because it is readonly, only a static constructor of this class can set it.
 */
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Security;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string CustomerNameKey;
        public static readonly string LicenseTypeKey;
        public static readonly string AppVersionKey;
        public static readonly string QuantityKey;
        public static readonly string MaxActivationsKey;
        public static readonly string SeatsKey;
        public static readonly string MinimumVersionKey;
        public static readonly string ExpirationDateKey;
    }
}
