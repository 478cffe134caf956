/*
 * Extends Standard.Licensing: builder methods store typed values as string attributes or library
 * fields, getters read them back with safe defaults, and a validation step checks a license
 * against a reference license.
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
        /// Each value is an additional-attribute key, and a builder method and its getter share one
        /// key. For example, WithLicenseType and GetLicenseType both use LicenseStringThree.
        /// </summary>
        public static readonly string LicenseStringOne = "EA-SID-ED-999";
        public static readonly string LicenseStringTwo = "EA-SID-SV-999";
        public static readonly string LicenseStringThree = "EA-SID-LT-999";
        public static readonly string LicenseStringFour = "EA-SID-SD-999";
        public static readonly string LicenseStringFive = "EA-SID-CV-999";
        public static readonly string LicenseStringSix = "EA-SID-PID-999";
        public static readonly string LicenseStringSeven = "EA-SID-PPID-999";
        
        public static IValidationChain ValidateLicenseAgainst(this IStartValidationChain chain, License targetLicense, string licenseeEmail)
        {
            // The assertion passes only when the validated license has the target's Id and a
            // customer email equal to licenseeEmail. Two null emails count as equal.
            return chain.AssertThat(
                license => license.Id == targetLicense.Id && license.GetLicenseeEmail() == licenseeEmail,
                new GeneralValidationFailure
                {
                    Message = "License does not match",
                    HowToResolve = "Activate the license again"
                });
        }

        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License targetLicense)
        {
            // Uses the target's own email, so the check reduces to matching Id and email against
            // the target.
            return chain.ValidateLicenseAgainst(targetLicense, targetLicense.GetLicenseeEmail());
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license) => license.Customer?.Name;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeEmail(this License license) => license.Customer?.Email;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license) => ParseDate(license.GetAdditionalAttribute(LicenseStringFour));
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license) => ParseDate(license.GetAdditionalAttribute(LicenseStringOne));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license) =>
            Enum.TryParse<EyeLicenseType>(license.GetAdditionalAttribute(LicenseStringThree), out var licenseType) ? licenseType : default;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) =>
            license.AdditionalAttributes.GetAll().ToImmutableDictionary();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license) => license.Quantity;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetFeatureLevel(this License license) =>
            int.TryParse(license.GetAdditionalAttribute(LicenseStringSix), out var featureLevel) ? featureLevel : 0;

        public static string GetAdditionalAttribute(this License license, string key)
        {
            return license.AdditionalAttributes.Get(key);
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            // Stores the enum member's name, which GetLicenseType parses back.
            return builder.WithAttribute(LicenseStringThree, licenseType.ToString());
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
        {
            // Version.ToString writes only the defined parts, so 2.1 stays "2.1".
            return builder.WithAttribute(LicenseStringTwo, version.ToString());
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int quantity)
        {
            return builder.WithMaximumUtilization(quantity);
        }

        public static ILicenseBuilder WithFeatureLevel(this ILicenseBuilder builder, int featureLevel)
        {
            return builder.WithAttribute(LicenseStringSix, featureLevel.ToString(CultureInfo.InvariantCulture));
        }

        public static ILicenseBuilder WithUserLimit(this ILicenseBuilder builder, int userLimit)
        {
            return builder.WithAttribute(LicenseStringSeven, userLimit.ToString(CultureInfo.InvariantCulture));
        }

        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version minimumVersion)
        {
            return builder.WithAttribute(LicenseStringFive, minimumVersion.ToString());
        }

        public static ILicenseBuilder WithAttribute(this ILicenseBuilder builder, string key, string value)
        {
            // Wraps a single key and value in a dictionary so one attribute can be added per call.
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { key, value }
            });
        }

        public static ILicenseBuilder WithCustomField(this ILicenseBuilder builder, string key, string value)
        {
            // Writes to product features, a set separate from additional attributes, so
            // GetAdditionalAttribute does not see these keys.
            return builder.WithProductFeatures(new Dictionary<string, string>
            {
                { key, value }
            });
        }
        
        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset expirationDate)
        {
            // Sets the library's own expiry in UTC and also stores the full value with its offset
            // under LicenseStringOne for GetExpirationDate.
            return builder
                .ExpiresAt(expirationDate.UtcDateTime)
                .WithAttribute(LicenseStringOne, expirationDate.ToString("O"));
        }

        private static DateTimeOffset ParseDate(string value)
        {
            // Parses with the invariant culture. Failure, including a null input, returns
            // default(DateTimeOffset) instead of throwing.
            return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : default;
        }
    }
}
