/*
 * Maps license fields onto named string attributes and features of a Standard.Licensing license.
 * With… methods write those fields on an ILicenseBuilder, and Get… methods read them back from a
 * License or a builder. Each writer and reader pair shares a key: WithQuantity stores
 * MAX_AUTH_DEVICES, which GetMaxUsers reads, and WithExpiration writes one timestamp under both
 * EXPIREAT and ACTIVATIONDATE. The license type is stored as a FEATURE_ token and is found by
 * checking which key is present, not by parsing a value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public static class LicenseExtensions
    {
        /// <summary>
        /// Derived from the enum name, so Regular gives "FEATURE_REGULAR" and Pro gives
        /// "FEATURE_PRO"; WithLicenseType writes these tokens and both type readers test for them.
        /// </summary>
        public static readonly string LicenseFieldKey1 = FeatureToken(EyeLicenseType.Regular);

        public static readonly string LicenseFieldKey2 = FeatureToken(EyeLicenseType.Pro);

        public static readonly string LicenseFieldKey3 = "SPONSOR";

        public static readonly string LicenseFieldKey4 = "EXPIREAT";

        public static readonly string LicenseFieldKey5 = "ACTIVATIONDATE";

        public static readonly string LicenseFieldKey6 = "BASEVERSION";

        public static readonly string LicenseFieldKey7 = "METADATA";

        public static readonly string LicenseFieldKey8 = "MAX_AUTH_DEVICES";

        static string FeatureToken(EyeLicenseType value)
        {
            // ToUpperInvariant keeps the token the same whatever the current culture is.
            return $"FEATURE_{value.ToString().ToUpperInvariant()}";
        }

        public static IValidationChain AssertProductKey(this IStartValidationChain chain, License license, string serialNumber)
        {
            return chain.And().SerialNumberEquals(serialNumber);
        }
        
        public static IValidationChain AssertLicenseValid(this IStartValidationChain chain, License license)
        {
            return chain.And();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // Reads BASEVERSION, which WithProductVersion and WithVersion both write with
            // Version.ToString; Version.Parse reads "1.2.3" back unchanged but throws on text that
            // isn't a dotted version.
            var version = license.Attributes[LicenseFieldKey6];
            return Version.Parse(version);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            // Reads SPONSOR, a different key from the METADATA attribute used by WithCustomerName
            // and GetBuilderCustomerName.
            return license.Attributes[LicenseFieldKey3];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            // Parses ACTIVATIONDATE; WithExpiration stores the same "u"-formatted text there and
            // under EXPIREAT, so this and GetCreationDate return the same instant for licenses
            // built with it.
            return DateTimeOffset.Parse(license.Attributes[LicenseFieldKey5]);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            return DateTimeOffset.Parse(license.Attributes[LicenseFieldKey4]);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpiration(this ILicenseBuilder licenseBuilder)
        {
            // Ignores the builder's contents and returns one year after the current UTC time, so
            // each call gives a later value.
            return DateTimeOffset.UtcNow.AddYears(1);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var allAttributes = license.Attributes;
            // Regular is tested first, so a license that carries both tokens reports Regular; a
            // license with neither token throws rather than taking a default.
            if (allAttributes.ContainsKey(LicenseFieldKey1))
            {
                return EyeLicenseType.Regular;
            }
            
            if (allAttributes.ContainsKey(LicenseFieldKey2))
            {
                return EyeLicenseType.Pro;
            }

            throw new InvalidOperationException("Couldn't detect license type");
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder licenseBuilder)
        {
            // Unlike GetLicenseType, this never throws: only the Pro token is checked, and
            // anything else, including no token, counts as Regular.
            return licenseBuilder.ProductFeatures.ContainsKey(LicenseFieldKey2) ? EyeLicenseType.Pro : EyeLicenseType.Regular;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return license.Attributes;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license)
        {
            var attributeKey = LicenseFieldKey8;
            // Reads MAX_AUTH_DEVICES, the attribute WithQuantity writes, not the utilization limit
            // that WithMaxUsers sets; a value int.TryParse rejects, such as null or "five", gives
            // 1, while "5" gives 5.
            return int.TryParse(license.Attributes.TryGetOrDefault(attributeKey), out var result) ? result : 1;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxActivations(this License license)
        {
            var attributeKey = "MAX_ACTIVE_LOADERS";
            // Pairs with WithMaxActivations through the MAX_ACTIVE_LOADERS key and falls back to 1
            // in the same way.
            return int.TryParse(license.Attributes.TryGetOrDefault(attributeKey), out var result) ? result : 1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this License license)
        {
            return license.Attributes[LicenseFieldKey7];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderCustomerName(this ILicenseBuilder chain)
        {
            return chain.Attributes.TryGetOrDefault(LicenseFieldKey7);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithCustomerName(this ILicenseBuilder chain, string metadata)
        {
            return chain.WithAdditionalAttribute(LicenseFieldKey7, metadata);
        }

        public static string GetAdditionalAttribute(this License license, string attributeName)
        {
            return license.Attributes.TryGetOrDefault(attributeName);
        }
        
        public static string GetBuilderAdditionalAttribute(this ILicenseBuilder chain, string attributeName)
        {
            return chain.Attributes.TryGetOrDefault(attributeName);
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder chain, EyeLicenseType licenseType)
        {
            // Adds the matching feature token; any enum value other than Regular or Pro throws
            // InvalidOperationException.
            return licenseType switch
            {
                EyeLicenseType.Regular => chain.WithFeature(LicenseFieldKey1),
                EyeLicenseType.Pro=> chain.WithFeature(LicenseFieldKey2),
                _ => throw new InvalidOperationException()
            };
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder chain, Version baseVersion)
        {
            return chain.WithAdditionalAttribute(LicenseFieldKey6, baseVersion.ToString());
        }

        public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder chain, int value)
        {
            // Sets the library's maximum-utilization value, not the MAX_AUTH_DEVICES attribute
            // that GetMaxUsers reads.
            return chain.WithMaximumUtilization(value);
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder chain, int value)
        {
            var attributeKey = LicenseFieldKey8;
            return chain.WithAdditionalAttribute(attributeKey, value.ToString());
        }
        
        public static ILicenseBuilder WithMaxActivations(this ILicenseBuilder chain, int value)
        {
            var attributeKey = "MAX_ACTIVE_LOADERS";
            return chain.WithAdditionalAttribute(attributeKey, value.ToString());
        }

        public static ILicenseBuilder WithVersion(this ILicenseBuilder chain, Version value)
        {
            return chain.WithAdditionalAttribute(LicenseFieldKey6, value.ToString());
        }      
        
        public static ILicenseBuilder WithExpiration(this ILicenseBuilder chain, DateTimeOffset value)
        {
            // The "u" format converts the instant to UTC as "yyyy-MM-dd HH:mm:ssZ" and drops
            // fractions of a second, and the same text goes under both ACTIVATIONDATE and
            // EXPIREAT.
            return chain.WithAdditionalAttribute(LicenseFieldKey5, value.ToString("u"))
                .WithAdditionalAttribute(LicenseFieldKey4, value.ToString("u"));
        }
    }
}
