/*
 * Reads and writes custom license attributes on Standard.Licensing licenses: a share id, a
 * sublicense type, a maximum session count and a JSON-encoded set of share sublicenses. Readers
 * take a string from AdditionalAttributes and convert it, falling back to a default when the
 * string is blank. Writers add a one-entry attribute dictionary to a license builder. The share
 * sublicense writer and reader pair up, so a null set is written as an empty string and reads back
 * as a new empty UserSublicensesProperties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Shared.Sharing;
using Newtonsoft.Json;
using Standard.Licensing;

namespace LorraLia.Shared.Scaffolding
{
    public static partial class LicenseExtensions
    {
        /// <summary>
        /// Each key's value is its own field name via nameof, so renaming a field changes the key
        /// stored in licenses, and licenses written under the old key would no longer match.
        /// </summary>
        public static readonly string ShareIdAttributeKey = nameof(ShareIdAttributeKey);
        public static readonly string SublicenseTypeAttributeKey = nameof(SublicenseTypeAttributeKey);
        public static readonly string MaximumSessionsAttributeKey = nameof(MaximumSessionsAttributeKey);
        /// <summary>
        /// Hyphens separate every part and there are five fractional-second digits, so formatted
        /// values contain no spaces or colons.
        /// </summary>
        public static readonly string DateFormat = "yyyy-MM-dd-HH-mm-ss-fffff";

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static AuraShareId GetShareId(this Standard.Licensing.License license)
        {
            var attributeValue = license.AdditionalAttributes.Get(ShareIdAttributeKey);
            return new AuraShareId(attributeValue);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetSublicenseType(this Standard.Licensing.License license) => license.AdditionalAttributes.Get(SublicenseTypeAttributeKey) ?? SublicenseTypeNone;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithSublicenseType(this ILicenseBuilder licenseBuilder, string sublicenseType) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            [SublicenseTypeAttributeKey] = sublicenseType,
        });

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UserSublicensesProperties GetShareSublicenses(this License license)
        {
            var attributeValue = license.AdditionalAttributes.Get(ShareSublicensedAuraAttributeKey);
            if (string.IsNullOrWhiteSpace(attributeValue))
            {
                return new UserSublicensesProperties();
            }
            var result = JsonConvert.DeserializeObject<UserSublicensesProperties>(attributeValue);
            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaximumSessions(this License license)
        {
            var attributeValue = license.AdditionalAttributes.Get(MaximumSessionsAttributeKey);
            // A blank or missing value yields 1 and "3" yields 3, while non-numeric text makes
            // Convert.ToInt32 throw a FormatException.
            return string.IsNullOrWhiteSpace(attributeValue) ? 1 : Convert.ToInt32(attributeValue);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithShareSublicenses(this ILicenseBuilder builder, UserSublicensesProperties properties)
        {
            var attributeValue = properties == null ? "" : JsonConvert.SerializeObject(properties);
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                [ShareSublicensedAuraAttributeKey] = attributeValue,
            });
        }
    }
}
