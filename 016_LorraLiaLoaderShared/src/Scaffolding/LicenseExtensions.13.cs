/*
 * Stores license fields as custom metadata under the eight LicenseFieldKey names. The With methods
 * write values onto a license builder, and the Get methods read them back from a built License or
 * from a builder. The two Chain methods assemble the validation steps a caller then evaluates.
 * Readers and writers meet only through the key they share, so changing a key on one side alone
 * breaks the pairing. For example, WithLicenseType and GetLicenseType both use LicenseFieldKey1.
 */
using LorraLia.Loader.Shared.Api;
using TordaLor.Prism;
using RestEase;
using Standard.Licensing;
using Standard.Licensing.Validation;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// Keys by use: 1 license type; 2 version, written by both WithProductVersion and
        /// WithLicenseVersion; 3 a date read by GetIssueDate and GetBuilderExpirationDate and
        /// written by WithExpirationDate; 4 max users; 5 max devices; 6 quantity; 7 read by
        /// GetLicenseProductName and GetBuilderLicenseeName and written by WithLicenseeName; 8 read
        /// by GetLicenseeName.
        /// </summary>
        public static readonly string LicenseFieldKey1;
        public static readonly string LicenseFieldKey2;
        public static readonly string LicenseFieldKey3;
        public static readonly string LicenseFieldKey4;
        public static readonly string LicenseFieldKey5;
        public static readonly string LicenseFieldKey6;
        public static readonly string LicenseFieldKey7;
        public static readonly string LicenseFieldKey8;

        public static IValidationChain ChainLicenseValidationWithKey(this IStartValidationChain startValidationChain, License license, string hardwareId)
        {
            // Assertions are added in this order: the license itself, then the version, type and
            // hardware-id policies. The hardware id is captured by the last lambda and is checked
            // only in this variant.
            return startValidationChain
                .AssertValid(license)
                .AssertThat(x => x.MeetsMinimumVersionPolicy())
                .AssertThat(x => x.MeetsLicenseTypePolicy())
                .AssertThat(x => x.MeetsHardwareIdPolicy(hardwareId));
        }
        
        /// <summary>
        /// Same chain without the hardware-id assertion.
        /// </summary>
        public static IValidationChain ChainLicenseValidation(this IStartValidationChain startValidationChain, License license)
        {
            return startValidationChain
                .AssertValid(license)
                .AssertThat(x => x.MeetsMinimumVersionPolicy())
                .AssertThat(x => x.MeetsLicenseTypePolicy());
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetLicenseVersion(this License license)
            => license.GetCustomMetaValueDefault<Version>(LicenseFieldKey2, null);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseProductName(this License license)
            => license.GetCustomMetaValue(LicenseFieldKey7);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license)
            => license.GetCustomMetaValueDateTimeOffset(LicenseFieldKey3, default);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
            => license.Expiration;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license)
            => license.GetCustomMetaValueDateTimeOffset(LicenseFieldKey3);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
            => license.GetCustomMetaValueEnum<EyeLicenseType>(LicenseFieldKey1, EyeLicenseType.Unknown);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
            => license.GetCustomMetaValueEnum<EyeLicenseType>(LicenseFieldKey1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
            => license.AdditionalAttributes.GetAll().ToImmutableDictionary();
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license)
            => license.GetCustomMetaValueDefault<int>(LicenseFieldKey4, -1);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxDevices(this License license)
            => license.GetCustomMetaValueDefault<int>(LicenseFieldKey5, -1);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
            => license.GetCustomMetaValue(LicenseFieldKey8);

        /// <summary>
        /// Accepts any key, so it can reach fields that have no named accessor.
        /// </summary>
        public static string GetAdditionalAttribute(this License license, string key)
            => license.GetCustomMetaValue(key);

        public static string GetBuilderAttribute(this ILicenseBuilder license, string key)
            => license.GetCustomMetaValue(key);
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType licenseType)
            => license.WithCustomMetaValue(LicenseFieldKey1, licenseType);
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version version)
            => license.WithCustomMetaValue(LicenseFieldKey2, version);
        
        /// <summary>
        /// The parameter name does not match the field; the value is stored under LicenseFieldKey4,
        /// which GetMaxUsers reads.
        /// </summary>
        public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder license, int hardwareLimit)
            => license.WithCustomMetaValue(LicenseFieldKey4, hardwareLimit);
        
        public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder license, int netHostLimit)
            => license.WithCustomMetaValue(LicenseFieldKey5, netHostLimit);
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int userLimit)
            => license.WithCustomMetaValue(LicenseFieldKey6, userLimit);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderLicenseeName(this ILicenseBuilder license)
            => license.GetCustomMetaValue(LicenseFieldKey7);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder license, string url)
            => license.WithCustomMetaValue(LicenseFieldKey7, url);

        public static ILicenseBuilder WithLicenseVersion(this ILicenseBuilder license, Version version)
            => license.WithCustomMetaValue(LicenseFieldKey2, version);

        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset expireOn)
            => license.WithCustomMetaValue(LicenseFieldKey3, expireOn);
    }
}
