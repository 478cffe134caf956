/*
 * Maps typed license data onto string properties stored under fixed keys: builder-side With
 * methods write a key, and license-side getters parse the same key. Dates use the round-trip "O"
 * format, versions and integers use their ToString forms, and the license type uses its enum name.
 * Where a getter and a setter share a key, the getter therefore reads back what was stored.
 * Getters parse without fallback, so malformed text surfaces as the parser's exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;

using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Scaffolding;

using TordaLor.Scaffolding;

using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// These strings are the property keys. Renaming one leaves values already stored under the
        /// old key unreadable by these accessors.
        /// </summary>
        public static readonly string ValidationKeyOne = "licenseType";
        public static readonly string ValidationKeyTwo = "PropName_MachineInfo";
        public static readonly string ValidationKeyThree = "hashedCPUId";
        public static readonly string ValidationKeyFour = "LorraLiaVersion";
        public static readonly string ValidationKeyFive = "LorraLiaBuildDate";
        public static readonly string ValidationKeySix = "EyeBinaryName";
        public static readonly string ValidationKeySeven;
        public static readonly string ValidationKeyEight;
        
        /// <summary>
        /// Adds an assertion to the validation chain that the property under ValidationKeySix
        /// equals the given binary name.
        /// </summary>
        public static IValidationChain VerifyLicenseWithKey(this IStartValidationChain chain, License license, string eyeBinaryName)
        {
            return chain.AssertPropertyValueEquals(ValidationKeySix, eyeBinaryName);
        }
        
        public static IValidationChain VerifyLicense(this IStartValidationChain chain, License license)
        {
            return chain.AssertPropertyValueEquals(ValidationKeyFive, license);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // new Version throws on text such as "abc" or a lone "3". "1.4.2" yields major 1,
            // minor 4, build 2.
            var value = license.Properties[ValidationKeyFour];
            return new Version(value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            return license.Properties[ValidationKeySix];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            var value = license.Properties[ValidationKeyFive];
            // Parse accepts the "O" text that WithExpirationDate writes and keeps its stored
            // offset. Text without an offset is read as local time.
            return DateTimeOffset.Parse(value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            var value = license.Properties[ValidationKeySeven];
            return DateTimeOffset.Parse(value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this ILicenseBuilder license)
        {
            // Reads the same key as the License overload, so a date set through WithExpirationDate
            // can be checked before the license is built.
            var value = license.Properties[ValidationKeyFive];
            return DateTimeOffset.Parse(value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var value = license.Properties[ValidationKeyOne];
            // Enum.Parse matches member names case-sensitively and also accepts a numeric string.
            // An unknown name throws ArgumentException.
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this ILicenseBuilder license)
        {
            var value = license.Properties[ValidationKeyOne];
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            var serializedString = license.Properties[ValidationKeyTwo];
            // The property holds a Base64 string that DeserializeFromBase64 turns into a string
            // dictionary. That dictionary is returned through the read-only interface without
            // copying.
            var dictionary = serializedString.DeserializeFromBase64<Dictionary<string, string>>();
            return dictionary;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            // Reads the same key that WithQuantity writes. int.Parse throws on empty, non-numeric
            // or out-of-range text.
            var value = license.Properties["GetSubscriptionDays"];
            return int.Parse(value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetCounter(this License license)
        {
            var value = license.Properties["GetSubscriptionPrice"];
            return int.Parse(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            return license.Properties["GetClaimedByUser"];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this ILicenseBuilder license)
        {
            return license.Properties["GetClaimedByUser"];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithCustomerName(this ILicenseBuilder license, string value)
        {
            // Returning the same builder lets With calls chain, as in
            // WithCustomerName(n).WithQuantity(30).
            license.Properties["GetClaimedByUser"] = value;
            return license;
        }
        
        public static string GetAttribute(this License license, string key)
        {
            return license.Properties[key];
        }
        
        public static string GetAttribute(this ILicenseBuilder license, string key)
        {
            return license.Properties[key];
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType value)
        {
            // Stores the member name, which GetLicenseType parses back. A value with no named
            // member is stored as digits, which Enum.Parse also accepts.
            license.Properties[ValidationKeyOne] = value.ToString();
            return license;
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version value)
        {
            // Version.ToString keeps only the defined components, so new Version(2, 1) is stored
            // as "2.1" and GetProductVersion rebuilds an equal Version.
            license.Properties[ValidationKeyFour] = value.ToString();
            return license;
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int value)
        {
            // WithQuantity(30) stores "30", which GetQuantity returns as 30.
            license.Properties["GetSubscriptionDays"] = value.ToString();
            return license;
        }
        
        public static ILicenseBuilder WithCounter(this ILicenseBuilder license, int value)
        {
            license.Properties["GetSubscriptionPrice"] = value.ToString();
            return license;
        }
        
        public static ILicenseBuilder WithSeatCount(this ILicenseBuilder license, int value)
        {
            license.Properties[ValidationKeyEight] = value.ToString();
            return license;
        }
        
        public static ILicenseBuilder WithClientVersion(this ILicenseBuilder license, Version value)
        {
            license.Properties["GetMinClientVersion"] = value.ToString();
            return license;
        }
        
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset value)
        {
            // The "O" round-trip format keeps fractional seconds and the offset, so
            // GetExpirationDate restores the same instant and the same offset.
            license.Properties[ValidationKeyFive] = value.ToString("O");
            return license;
        }
    }
}
