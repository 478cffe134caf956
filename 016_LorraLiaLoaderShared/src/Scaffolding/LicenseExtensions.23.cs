/*
 * Reads and writes Standard.Licensing license data that is kept as text in AdditionalAttributes
 * under the eight LicenseSetting keys, and adds two validation-chain checks. Getters on License
 * parse those strings back into versions, dates, enums, integers or key/value maps. The With*
 * methods on ILicenseBuilder store values as text and return the builder for chaining. A key must
 * be written before the matching getter reads it, since most getters index the dictionary
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// Attribute names for the AdditionalAttributes dictionary; each getter and setter below
        /// picks one of these as its key.
        /// </summary>
        public static readonly string LicenseSettingOne;
        public static readonly string LicenseSettingTwo;
        public static readonly string LicenseSettingThree;
        public static readonly string LicenseSettingFour;
        public static readonly string LicenseSettingFive;
        public static readonly string LicenseSettingSix;
        public static readonly string LicenseSettingSeven;
        public static readonly string LicenseSettingEight;

        /// <summary>
        /// The check compares the licensee attribute with hwid using ordinal, case-sensitive
        /// equality, and a null hwid never matches. The lambda ignores its argument and tests the
        /// captured license.
        /// </summary>
        public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain chain, License license, string hwid)
        {
            return chain.Assert(x => license.GetLicenseeName().Equals(hwid), "Target application is not allowed with given license on this HWID");
        }

        /// <summary>
        /// Passes when exactly one of two cases holds: a non-OpenSource license has a non-blank
        /// licensee name, or an OpenSource license has a blank one. For example, an OpenSource
        /// license naming a licensee fails, and so does a commercial license whose name is only
        /// whitespace.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            return chain.Assert(x => license.Type != LicenseType.OpenSource && !string.IsNullOrWhiteSpace(license.GetLicenseeName())
                          || license.Type == LicenseType.OpenSource && string.IsNullOrWhiteSpace(license.GetLicenseeName()),
                         $"OpenSource licenses can be allowed on all HWID only, commercial can not\nLicense: {license}");
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetLicenseVersion(this License license)
        {
            // Indexing throws KeyNotFoundException when the attribute is absent, as do the other
            // getters that index the dictionary directly.
            return license.AdditionalAttributes.Dictionary[LicenseSettingThree].ParseVersion();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            // TryGetValue makes a missing licensee attribute yield an empty string instead of
            // throwing, which ValidateLicense treats as blank.
            return license.AdditionalAttributes.Dictionary.TryGetValue(LicenseSettingFour, out var value)
                ? value
                : string.Empty;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            // Unlike the other getters, this reads the library's own Expiration property, not an
            // additional attribute.
            return license.Expiration;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            return license.AdditionalAttributes.Dictionary[LicenseSettingFive].ParseUtcDate();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpiration(this ILicenseBuilder license)
        {
            // Reads the value that WithExpiration or WithDuration stored under the same key.
            return license.AdditionalAttributes.Dictionary[LicenseSettingFive].ParseUtcDate();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            return license.AdditionalAttributes.Dictionary[LicenseSettingSix]
                          .ParseEnum<EyeLicenseType>();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
        {
            return license.AdditionalAttributes.Dictionary[LicenseSettingSix]
                .ParseEnum<EyeLicenseType>();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return license.AdditionalAttributes.Dictionary[LicenseSettingOne].ParseKvp();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            // int.Parse throws FormatException for non-numeric text and OverflowException beyond
            // the int range.
            return int.Parse(license.AdditionalAttributes.Dictionary[LicenseSettingTwo]);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetFeatureLevel(this License license)
        {
            return int.Parse(license.AdditionalAttributes.Dictionary[LicenseSettingEight]);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            return license.AdditionalAttributes.Dictionary[LicenseSettingSeven];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductName(this ILicenseBuilder license)
        {
            return license.AdditionalAttributes.Dictionary[LicenseSettingSeven];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductName(this ILicenseBuilder license, string value)
        {
            // Add throws ArgumentException if a product name is already set, whereas the other
            // With* methods overwrite through the indexer.
            license.AdditionalAttributes.Dictionary.Add(LicenseSettingSeven, value);
            return license;
        }

        public static string GetAttribute(this License license, string defaultValue)
        {
            // Returns the product name when present, otherwise the caller's default, so it does
            // not throw for a missing key.
            return license.AdditionalAttributes.Dictionary.TryGetValue(LicenseSettingSeven, out var value) ? value : defaultValue;
        }

        public static string GetBuilderAttribute(this ILicenseBuilder license, string defaultValue)
        {
            return license.AdditionalAttributes.Dictionary.TryGetValue(LicenseSettingSeven, out var value) ? value : defaultValue;
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder licenseBuilder, EyeLicenseType type)
        {
            // Stores the enum's numeric value, so a member with value 2 is stored as "2".
            licenseBuilder.AdditionalAttributes.Dictionary[LicenseSettingSix] = ((int)type).ToString();
            return licenseBuilder;
        }

        public static ILicenseBuilder WithVersion(this ILicenseBuilder licenseBuilder, Version serverVersion)
        {
            // Version.ToString keeps only the set components, so new Version(1, 2, 3) is stored as
            // "1.2.3".
            licenseBuilder.AdditionalAttributes.Dictionary[LicenseSettingThree] = serverVersion.ToString();
            return licenseBuilder;
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder licenseBuilder, int hwid)
        {
            licenseBuilder.AdditionalAttributes.Dictionary[LicenseSettingFour] = hwid.ToString();
            return licenseBuilder;
        }

        public static ILicenseBuilder WithFeatureLevel(this ILicenseBuilder licenseBuilder, int hwidValidationType)
        {
            licenseBuilder.AdditionalAttributes.Dictionary[LicenseSettingEight] = hwidValidationType.ToString();
            return licenseBuilder;
        }

        public static ILicenseBuilder WithDuration(this ILicenseBuilder licenseBuilder, int days)
        {
            // Counts from the current UTC time: 30 gives now plus 30 days, and a negative count
            // gives a time in the past.
            return licenseBuilder.WithExpiration(DateTimeOffset.UtcNow.AddDays(days));
        }
        
        public static ILicenseBuilder WithMaxVersion(this ILicenseBuilder licenseBuilder, Version build)
        {
            licenseBuilder.AdditionalAttributes.Dictionary[LicenseSettingFive] = build.ToString();
            return licenseBuilder;
        }
        
        public static ILicenseBuilder WithExpiration(this ILicenseBuilder licenseBuilder, DateTimeOffset buildTimestamp)
        {
            // DateTimeOffset.ToString() formats with the current culture, so the stored text
            // differs between machines with different culture settings.
            licenseBuilder.AdditionalAttributes.Dictionary[LicenseSettingFive] = buildTimestamp.ToString();
            return licenseBuilder;
        }
    }
}
