namespace LorraLia.Loader.Shared.Scaffolding
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using Api;
    using Standard.Licensing;
    using Standard.Licensing.Validation;

    public static class LicenseExtensions
    {
        public static readonly string LicenseField1;
        public static readonly string LicenseField2;
        public static readonly string LicenseField3;
        public static readonly string LicenseField4;
        public static readonly string LicenseField5;
        public static readonly string LicenseField6;
        public static readonly string LicenseField7;
        public static readonly string LicenseField8;

        /// <summary>
        /// The license argument is not used; the checks run on whatever license the chain was
        /// started for. Signature is checked before expiration.
        /// </summary>
        public static IValidationChain ValidateLicenseKey(this IStartValidationChain builder,
            License license,
            string publicKey)
        {
            return builder
                .Signature(publicKey)
                .And()
                .ExpirationDate();
        }

        /// <summary>
        /// Checks expiration only, with no signature check.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain builder,
            License license)
        {
            return builder
                .ExpirationDate();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetLicenseVersion(this License license)
        {
            return new Version(5, 0, int.Parse(license.GetAdditionalAttribute(LicenseField1)), 0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            return license.Customer?.Name;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            return license.Expiration;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license)
        {
            // Parsed with the invariant culture; throws when the attribute is missing or not a
            // date.
            return DateTimeOffset.Parse(license.GetAdditionalAttribute(LicenseField8), CultureInfo.InvariantCulture);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this ILicenseBuilder builder)
        {
            // Reads the round-trip copy written by WithExpirationDate, which keeps the original
            // offset that the UTC expiry drops.
            return DateTimeOffset.Parse(builder.GetAdditionalAttribute(LicenseField7), CultureInfo.InvariantCulture);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // Enum.Parse is case-sensitive and throws on a missing or unknown name.
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), license.GetAdditionalAttribute(LicenseField2));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this ILicenseBuilder builder)
        {
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), builder.GetAdditionalAttribute(LicenseField2));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            // Copied into a new dictionary so callers cannot change the license's attributes
            // through the result.
            return new Dictionary<string, string>(license.AdditionalAttributes.GetAll());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            return license.Quantity;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxActivations(this License license)
        {
            return int.Parse(license.GetAdditionalAttribute(LicenseField4));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this License license)
        {
            return license.GetAdditionalAttribute(LicenseField5);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this ILicenseBuilder license)
        {
            return license.GetAdditionalAttribute(LicenseField5);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductId(this ILicenseBuilder builder, string productCode)
        {
            return builder.WithAdditionalAttribute(LicenseField5, productCode);
        }

        public static string GetAdditionalAttribute(this License license, string key)
        {
            return license.AdditionalAttributes.Get(key);
        }

        public static string GetAdditionalAttribute(this ILicenseBuilder builder, string key)
        {
            string result = null;
            // The builder exposes attributes only through this callback, so the value is captured
            // from inside it; null when the key is absent.
            builder.WithAdditionalAttributes(x => result = x.Get(key));
            return result;
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            // Written with the "G" format so GetLicenseType can parse the name back.
            return builder.WithAdditionalAttribute(LicenseField2, licenseType.ToString("G"));
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version buildVersion)
        {
            // Only the build number is kept, matching GetLicenseVersion.
            return builder.WithAdditionalAttribute(LicenseField1, buildVersion.Build.ToString());
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int maxConnections)
        {
            // The quantity is stored as the license's maximum utilization, which GetQuantity reads
            // back.
            return builder.WithMaximumUtilization(maxConnections);
        }

        public static ILicenseBuilder WithMaxActivations(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttribute(LicenseField4, value.ToString());
        }

        public static ILicenseBuilder WithTrialDays(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttribute(LicenseField6, value.ToString());
        }

        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithAdditionalAttribute(LicenseField3, version.ToString());
        }

        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset date)
        {
            // Stored twice: the library's expiry in UTC for validation, and the ISO 8601 "O" text
            // with its offset for GetExpirationDate on the builder.
            return builder
                .ExpiresAt(date.UtcDateTime)
                .WithAdditionalAttribute(LicenseField7, date.ToString("O", CultureInfo.InvariantCulture));
        }

        private static ILicenseBuilder WithAdditionalAttribute(this ILicenseBuilder builder, string key, string value)
        {
            return builder.WithAdditionalAttributes(x => x.Add(key, value));
        }
    }
}
