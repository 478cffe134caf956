/*
 * Reads and writes licensing values kept as named string attributes on a Standard.Licensing
 * License. Getters trim the text, substitute defaults for absent attributes and parse with
 * int.Parse or DateTimeOffset.Parse, so malformed text throws. Builder extensions route each value
 * through one private single-pair helper, and the two validation extensions add assertions built
 * on these getters to a chain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// Attribute names under which license values are stored; the getters and builders below
        /// reach attributes only through these or a caller-supplied key.
        /// </summary>
        public static readonly string ConfigKeyOne = "EyeApplicationVersion";
        public static readonly string ConfigKeyTwo = "EyeApplicationUsersNumber";
        public static readonly string ConfigKeyThree = "EyeLoaderAddinsNumber";
        public static readonly string ConfigKeyFour = "EyeHostedApplications";
        public static readonly string ConfigKeyFive = "EyeCanUploadAddinsToMarketplace";
        public static readonly string ConfigKeySix = "EyeLicenseType";
        public static readonly string ConfigKeySeven = "LicensedEmail";

        /// <summary>
        /// Passes when the feature value is at least the license's quantity: "5" against a stored
        /// "3" passes, "2" fails. The failure message is interpolated when this method runs, so
        /// GetQuantity on the passed license is evaluated at once, not when the chain is checked.
        /// </summary>
        public static IValidationChain ValidateWithKey(this IStartValidationChain validationChain,
            License license, string eyeLoaderAddinsNumberFeatureValue)
        {
            return validationChain.AssertThat(license =>
                int.Parse(eyeLoaderAddinsNumberFeatureValue) >= license.GetQuantity(),
                new GenericValidationFailure
                {
                    Message = $"Loader addins number exceeded (required: {eyeLoaderAddinsNumberFeatureValue}, got: {license.GetQuantity()})"
                });
        }
        
        /// <summary>
        /// Passes when the date parsed from the ConfigKeyOne attribute is no later than Expiration.
        /// With that attribute absent the date is the current time, so the check reduces to whether
        /// the license has expired.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain validationChain,
            License license)
        {
            return validationChain.AssertThat(license =>
                    license.GetExpirationDate() <= license.Expiration,
                new GenericValidationFailure
                {
                    Message = $"App version {license.GetExpirationDate()} was released after license expiration {license.Expiration}"
                });
        }

        /// <summary>
        /// Yields an empty string, not null, when the customer or its name is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            return (license.Customer?.Name ?? String.Empty).Trim();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseKey(this License license)
        {
            return (license.AdditionalAttributes.Get(ConfigKeySeven) ?? String.Empty).Trim();
        }

        /// <summary>
        /// Parses with the invariant culture. A missing attribute becomes the current UTC time in
        /// invariant text, so it parses back to now. Non-date text throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            return DateTimeOffset.Parse((license.AdditionalAttributes.Get(ConfigKeyOne) ?? DateTimeOffset.UtcNow.ToString(CultureInfo.InvariantCulture)).Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only "V2", in any letter case and ignoring surrounding spaces, maps to LegacyV2; missing
        /// or other text gives V3.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var serializedValue = (license.AdditionalAttributes.Get(ConfigKeySix) ?? "").Trim();
            if ("V2".Equals(serializedValue, StringComparison.InvariantCultureIgnoreCase))
            {
                return EyeLicenseType.LegacyV2;
            }

            return EyeLicenseType.V3;
        }

        /// <summary>
        /// Returns a new dictionary copy, detached from the license's own attribute collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return new Dictionary<string, string>(license.AdditionalAttributes.GetAll());
        }
        
        
        /// <summary>
        /// A missing attribute counts as 1. Present text is trimmed and must be an integer, or
        /// int.Parse throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            return int.Parse((license.AdditionalAttributes.Get(ConfigKeyThree) ?? "1").Trim());
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetProductId(this License license)
        {
            return int.Parse((license.AdditionalAttributes.Get(ConfigKeyTwo) ?? "1").Trim());
        }

        /// <summary>
        /// Returns the raw attribute text untrimmed, or an empty string when the id is absent.
        /// </summary>
        public static string GetProductFeature(this License license, string id)
        {
            return license.AdditionalAttributes.Get(id) ?? "";
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            return builder.WithAdditionalAttribute(ConfigKeySix, licenseType.ToString());
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithAdditionalAttribute(ConfigKeyOne, version.ToString());
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int number)
        {
            return builder.WithAdditionalAttribute(ConfigKeyTwo, number.ToString());
        }
        
        public static ILicenseBuilder WithProductId(this ILicenseBuilder builder, int number)
        {
            return builder.WithAdditionalAttribute(ConfigKeyThree, number.ToString());
        }
        
        public static ILicenseBuilder WithMaxActivations(this ILicenseBuilder builder, int number)
        {
            return builder.WithAdditionalAttribute(ConfigKeyFour, number.ToString());
        }
        
        public static ILicenseBuilder WithMaxVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithAdditionalAttribute(ConfigKeyOne, version.ToString());
        }

        public static ILicenseBuilder WithAttribute(this ILicenseBuilder builder, string key, string value)
        {
            return builder.WithAdditionalAttribute(key, value);
        }

        public static ILicenseBuilder WithFeature(this ILicenseBuilder builder, string key, string value)
        {
            return builder.WithAttribute(key, value);
        }

        /// <summary>
        /// Converts to UTC before setting the expiry, so 10:00 at offset +02:00 is stored as 08:00
        /// UTC.
        /// </summary>
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset value)
        {
            return builder.ExpiresAt(value.UtcDateTime);
        }

        /// <summary>
        /// Wraps one pair in a fresh dictionary, so the attribute-setting builders share one path
        /// into WithAdditionalAttributes.
        /// </summary>
        private static ILicenseBuilder WithAdditionalAttribute(this ILicenseBuilder builder, string key, string value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { key, value } });
        }
    }
}
