/*
 * Extends Standard.Licensing licenses and license builders with custom fields, which are stored as
 * additional attributes under string constants. The builder setters write each value into the
 * builder and also into a side table keyed by the builder instance, so the GetBuilder methods can
 * read values back before the license is built. The getters on License parse the stored
 * attributes, and most fall back to a default when a value is missing or malformed. Two helpers
 * start a validation chain, one with a signature check and one with an expiration check.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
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
        /// Each key is its own name; for example, LoaderVersion is "LoaderVersion". Setters and
        /// getters share these strings.
        /// </summary>
        public static readonly string LoaderVersion = nameof(LoaderVersion);
        public static readonly string MinimumVersion = nameof(MinimumVersion);
        public static readonly string Username = nameof(Username);
        public static readonly string LicenseType = nameof(LicenseType);
        public static readonly string ProductName = nameof(ProductName);
        public static readonly string CreationDate = nameof(CreationDate);
        public static readonly string UsageLimit = nameof(UsageLimit);
        public static readonly string FeatureCount = nameof(FeatureCount);

        /// <summary>
        /// Weak keys let an entry disappear along with its builder. Only WithAttribute and
        /// WithExpirationDate write here, so values set on the builder by other means are invisible
        /// to GetBuilderAttribute.
        /// </summary>
        private static readonly ConditionalWeakTable<ILicenseBuilder, Dictionary<string, string>> BuilderAttributes = new ConditionalWeakTable<ILicenseBuilder, Dictionary<string, string>>();

        public static IValidationChain AddLicenseKeyValidation(this IStartValidationChain context, License license, string publicKey)
        {
            // Starts the chain by checking the license signature against publicKey.
            return context.Signature(publicKey);
        }
        
        public static IValidationChain AddLicenseValidation(this IStartValidationChain context, License license)
        {
            // Starts the chain with a check of the expiration date.
            return context.ExpirationDate();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // Version.Parse throws when the attribute is missing or malformed; there is no
            // fallback.
            return Version.Parse(license.GetAttribute(LoaderVersion));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            return license.GetAttribute(ProductName);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            // Relabels the Kind as UTC without shifting the clock value. This matches the
            // UtcDateTime that WithExpirationDate passes to ExpiresAt.
            return new DateTimeOffset(DateTime.SpecifyKind(license.Expiration, DateTimeKind.Utc));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            var value = license.GetAttribute(CreationDate);
            // A missing value gives MinValue, and a present value is parsed with the invariant
            // culture.
            return value == null ? DateTimeOffset.MinValue : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license)
        {
            var value = license.GetBuilderAttribute(nameof(License.Expiration));
            // Reads back the round-trip string written by WithExpirationDate. A builder that was
            // never given an expiration reports MaxValue.
            return value == null ? DateTimeOffset.MaxValue : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // A missing or unparsable value gives the enum's default, which is its zero value.
            return Enum.TryParse(license.GetAttribute(LicenseType), out EyeLicenseType licenseType) ? licenseType : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
        {
            return Enum.TryParse(license.GetBuilderAttribute(LicenseType), out EyeLicenseType licenseType) ? licenseType : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            // Copies the attributes into an immutable dictionary, so later changes to the license
            // are not reflected in it.
            return license.AdditionalAttributes.GetAll().ToImmutableDictionary();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            return license.Quantity;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetUsageLimit(this License license)
        {
            // A missing or non-integer value gives 0. Parsing with the invariant culture matches
            // the formatting in WithUsageLimit.
            return int.TryParse(license.GetAttribute(UsageLimit), NumberStyles.Integer, CultureInfo.InvariantCulture, out var usageLimit) ? usageLimit : 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            return license.GetAttribute(Username);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderCustomerName(this ILicenseBuilder license)
        {
            return license.GetBuilderAttribute(Username);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithCustomerName(this ILicenseBuilder license, string username)
        {
            return license.WithAttribute(Username, username);
        }

        public static string GetAttribute(this License license, string key)
        {
            return license.AdditionalAttributes.Get(key);
        }

        public static string GetBuilderAttribute(this ILicenseBuilder license, string key)
        {
            // Returns null when the builder has no side-table entry or when the key was never set.
            return BuilderAttributes.TryGetValue(license, out var attributes) && attributes.TryGetValue(key, out var value) ? value : null;
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType licenseType)
        {
            // Stored as the enum name, which GetLicenseType parses back with Enum.TryParse.
            return license.WithAttribute(LicenseType, licenseType.ToString());
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version loaderVersion)
        {
            // A null version is stored as a null value, which would make GetProductVersion throw
            // on the built license.
            return license.WithAttribute(LoaderVersion, loaderVersion?.ToString());
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int quantity)
        {
            // The value goes to the builder's utilization setting rather than to an attribute, so
            // no side-table entry is recorded.
            return license.WithMaximumUtilization(quantity);
        }

        public static ILicenseBuilder WithUsageLimit(this ILicenseBuilder license, int usageLimit)
        {
            // The invariant culture keeps the text parseable by GetUsageLimit under any current
            // culture.
            return license.WithAttribute(UsageLimit, usageLimit.ToString(CultureInfo.InvariantCulture));
        }

        public static ILicenseBuilder WithFeatureCount(this ILicenseBuilder license, int featureCount)
        {
            return license.WithAttribute(FeatureCount, featureCount.ToString(CultureInfo.InvariantCulture));
        }

        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder license, Version minimumVersion)
        {
            return license.WithAttribute(MinimumVersion, minimumVersion?.ToString());
        }

        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset expirationDate)
        {
            // The "o" format keeps both the instant and the offset. The builder receives the UTC
            // time, so 10:00 at +02:00 is set as 08:00 UTC.
            BuilderAttributes.GetOrCreateValue(license)[nameof(License.Expiration)] = expirationDate.ToString("o", CultureInfo.InvariantCulture);
            return license.ExpiresAt(expirationDate.UtcDateTime);
        }

        private static ILicenseBuilder WithAttribute(this ILicenseBuilder license, string key, string value)
        {
            // Setting a key again overwrites its earlier value, so the last call wins when read
            // back through GetBuilderAttribute.
            BuilderAttributes.GetOrCreateValue(license)[key] = value;
            // Each call passes the builder a dictionary holding only this one key.
            return license.WithAdditionalAttributes(new Dictionary<string, string> { { key, value } });
        }
    }
}
