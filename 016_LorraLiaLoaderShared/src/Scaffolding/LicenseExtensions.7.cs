/*
 * Stores license data in Standard.Licensing additional attributes. Builder methods such as
 * WithLicenseType or WithExpirationDate write a value under one KeyPart field, and the matching
 * getter reads that key back and parses it. A writer and its reader must use the same field, or
 * the getter falls back to its default. Two validation steps plug into a validation chain: a
 * signature check against a public key and an expiry check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
        /// Attribute keys as the methods below use them: A type, B version, C limit, D product id,
        /// E product name, F creation date, G expiration date, H minimum version.
        /// </summary>
        public static readonly string KeyPartA;
        public static readonly string KeyPartB;
        public static readonly string KeyPartC;
        public static readonly string KeyPartD;
        public static readonly string KeyPartE;
        public static readonly string KeyPartF;
        public static readonly string KeyPartG;
        public static readonly string KeyPartH;

        /// <summary>
        /// Adds an assertion that the signature verifies with the given public key; on failure the
        /// chain reports a LicenseAssertionFailure whose message embeds the license's string form.
        /// </summary>
        public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain chain, License license, string publicKey)
        {
            return chain
                .AssertThat(_ => license.VerifySignature(publicKey), new LicenseAssertionFailure($"License {license} signature mismatch"));
        }
        
        /// <summary>
        /// Passes only if the expiration attribute parses to a moment after now; a missing or
        /// unreadable attribute parses to default, the minimum DateTimeOffset, so such a license
        /// counts as expired.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            return chain
                .AssertThat(_ => license.GetExpirationDate() > DateTimeOffset.Now, new LicenseAssertionFailure($"License {license} has expired"));
        }

        /// <summary>
        /// Returns null when the version attribute is absent or not a valid Version.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetVersion(this License license) => Version.TryParse(license.GetAttribute(KeyPartB), out var version) ? version : null;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license) => license.Customer?.Name;

        /// <summary>
        /// Parsed with the invariant culture to match the "O" text WithExpirationDate writes for
        /// key G; a failed parse yields default instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license) => DateTimeOffset.TryParse(license.GetAttribute(KeyPartF), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : default;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license) => DateTimeOffset.TryParse(license.GetAttribute(KeyPartG), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : default;
        
        /// <summary>
        /// Same parse as GetExpirationDate, but on a builder, so the date can be read before the
        /// license is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license) => DateTimeOffset.TryParse(license.GetBuilderAttribute(KeyPartG), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : default;

        /// <summary>
        /// Enum.TryParse accepts the member name WithLicenseType stores; an absent or unknown value
        /// falls back to the enum's zero value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license) => Enum.TryParse<EyeLicenseType>(license.GetAttribute(KeyPartA), out var type) ? type : default; 
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license) => Enum.TryParse<EyeLicenseType>(license.GetBuilderAttribute(KeyPartA), out var type) ? type : default; 
        
        /// <summary>
        /// Wraps the attributes in a read-only view so callers cannot add or remove entries through
        /// the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) => new ReadOnlyDictionary<string, string>(license.AdditionalAttributes.GetAll()); 
        /// <summary>
        /// Quantity is the license's own field, set by WithQuantity through WithMaximumUtilization,
        /// not an additional attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license) => license.Quantity;

        /// <summary>
        /// A missing or non-integer product id yields 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetProductId(this License license) => int.TryParse(license.GetAttribute(KeyPartD), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : 0;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license) => license.GetAttribute(KeyPartE);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductName(this ILicenseBuilder builder) => builder.GetBuilderAttribute(KeyPartE);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithLicensee(this ILicenseBuilder builder, string value) => builder.LicensedTo(customer => customer.Name = value);
        
        /// <summary>
        /// This lookup, and its builder counterpart below, back every attribute-based getter here.
        /// </summary>
        public static string GetAttribute(this License license, string key) => license.AdditionalAttributes.Get(key);
 
        public static string GetBuilderAttribute(this ILicenseBuilder builder, string key) => builder.AdditionalAttributes().Get(key);

        /// <summary>
        /// Stores the enum member's name, which GetLicenseType and GetBuilderLicenseType parse
        /// back.
        /// </summary>
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value) => builder.WithAdditionalAttributes(attributes => attributes.Add(KeyPartA, value.ToString()));

        public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version value) => builder.WithAdditionalAttributes(attributes => attributes.Add(KeyPartB, value?.ToString()));

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value) => builder.WithMaximumUtilization(value);

        /// <summary>
        /// Written with the invariant culture so GetProductId, which parses the same way, reads it
        /// back whatever the machine's culture.
        /// </summary>
        public static ILicenseBuilder WithProductId(this ILicenseBuilder builder, int value) => builder.WithAdditionalAttributes(attributes => attributes.Add(KeyPartD, value.ToString(CultureInfo.InvariantCulture)));

        public static ILicenseBuilder WithLimit(this ILicenseBuilder builder, int value) => builder.WithAdditionalAttributes(attributes => attributes.Add(KeyPartC, value.ToString(CultureInfo.InvariantCulture)));
        
        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version value) => builder.WithAdditionalAttributes(attributes => attributes.Add(KeyPartH, value?.ToString()));
        
        /// <summary>
        /// The round-trip "O" format keeps the offset and fractional seconds, so both expiration
        /// getters recover the exact instant.
        /// </summary>
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset value) => builder.WithAdditionalAttributes(attributes => attributes.Add(KeyPartG, value.ToString("O", CultureInfo.InvariantCulture)));
    }
}
