/*
 * Stores and reads typed license data as string attributes on a Standard.Licensing License, keyed
 * by the private constants. The With* builder methods write values as text and the Get* methods
 * parse them back, so each pair must agree on key and format. ValidateLicenseKey feeds the parsed
 * type, expiry and version bounds into a validation chain. The getters parse without checking, so
 * a missing or malformed attribute surfaces as a parse exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string ProductId;
        public static readonly string ProductName;
        public static readonly string CustomerName;
        public static readonly string LicenseType;
        public static readonly string ProductVersion;
        public static readonly string ExpirationDate;
        public static readonly string ActivationKey;
        public static readonly string Signature;

        /// <summary>
        /// nameof yields simple names, so these keys are "License", "EyeLicenseType" and "Version".
        /// Changing them would stop licenses already written with the old keys from being read.
        /// </summary>
        private const string LicenseEntityType = nameof(License);
        private const string LicenseTypeEntityType = nameof(EyeLicenseType);
        private const string ClientVersionEntityType = nameof(Version);
        private const string MinimumClientVersionEntityType = "MinimumClientVersion";
        private const string MaximumClientVersionEntityType = "MaximumClientVersion";
        private const string ExpirationEntityType = "ExpirationDate";
        private const string MaximumUsagesEntityType = "MaximumUsages";
        private const string CurrentUsagesEntityType = "CurrentUsages";
        private const string AssemblyHashesEntityType = "AssemblyHashes";
        private const string BuildDateEntityType = "BuildDate";

        /// <summary>
        /// The checks join the chain in this order: usage quota, license type, expiry, then whether
        /// clientVersion lies between the minimum and maximum client versions read from the
        /// license. The getters run while the chain is being built, so a missing attribute throws
        /// here instead of producing a validation failure.
        /// </summary>
        public static IValidationChain ValidateLicenseKey(this IStartValidationChain start, License license, string clientVersion)
        {
            return start
                .AssertQuotaNotExceeded(license)
                .AssertLicenseType(license.GetLicenseType())
                .AssertExpiry(license.GetExpirationDate())
                .AssertVersionRange(license.GetProductVersion(), license.GetMaximumClientVersion(), clientVersion);
        }

        public static IValidationChain ValidateLicense(this IStartValidationChain start, License license)
        {
            // Only expiry is checked here, through AssertNotExpired, unlike the four checks in
            // ValidateLicenseKey.
            return start
                .AssertNotExpired(license.GetExpirationDate());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // MinimumClientVersion wins when present; otherwise the plain Version attribute is
            // used. For example, a license holding only Version "2.1" yields 2.1 as its minimum.
            var versionValue = license.AdditionalAttributes.Get(LicenseExtensions.MinimumClientVersionEntityType)
                                      ?? license.AdditionalAttributes.Get(LicenseExtensions.ClientVersionEntityType);
            return Version.Parse(versionValue);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            return license.AdditionalAttributes.Get(LicenseExtensions.LicenseEntityType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            var expirationValue = license.AdditionalAttributes.Get(LicenseExtensions.ExpirationEntityType);
            // Expects the round-trip "O" text that WithExpirationDate writes, which keeps the
            // offset, so the parsed value matches the written one.
            return DateTimeOffset.Parse(expirationValue);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            var value = license.AdditionalAttributes.Get(LicenseExtensions.BuildDateEntityType);
            return DateTimeOffset.Parse(value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var licenseType = license.AdditionalAttributes.Get(LicenseExtensions.LicenseTypeEntityType);
            // The type is stored as its integer value, as WithLicenseType writes it: a member with
            // value 2 is stored as "2" and cast back here. The cast accepts any integer, including
            // one with no named member.
            return (EyeLicenseType) int.Parse(licenseType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string,string> GetAdditionalAttributes(this License license)
        {
            // The attribute is a comma-separated list of name:value pairs, so "a:1,b:2" becomes {a
            // → 1, b → 2}. A pair without a colon makes First throw, and a repeated name makes
            // ToImmutableDictionary throw. Text after a second colon is dropped, so "a:1:x" gives
            // a → 1.
            var maximumUsagesValue = license.AdditionalAttributes.Get(LicenseExtensions.AssemblyHashesEntityType);
            return maximumUsagesValue
                .Split(',')
                .Select(x => x.Split(':'))
                .Select(x => new
                {
                    Key = x.First(),
                    Value =  x.Skip(1).First(),
                })
                .ToImmutableDictionary(x => x.Key, x => x.Value);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            var maximumUsagesValue = license.AdditionalAttributes.Get(LicenseExtensions.MaximumUsagesEntityType);
            // Reads MaximumUsages, the key WithQuantity writes.
            return int.Parse(maximumUsagesValue);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxDevices(this License license)
        {
            // Reads CurrentUsages, the key WithMaxDevices writes.
            var maximumUsagesValue = license.AdditionalAttributes.Get(LicenseExtensions.CurrentUsagesEntityType);
            return int.Parse(maximumUsagesValue);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static Version GetMaximumClientVersion(this License license)
        {
            // Mirrors GetProductVersion for the upper bound. When neither MaximumClientVersion nor
            // MinimumClientVersion is set, both bounds fall back to Version and come out equal.
            var versionValue = license.AdditionalAttributes.Get(LicenseExtensions.MaximumClientVersionEntityType) 
                               ?? license.AdditionalAttributes.Get(LicenseExtensions.ClientVersionEntityType);
            return Version.Parse(versionValue);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            // Returns the raw Version attribute text, the same attribute that also serves as the
            // fallback for both version bounds.
            return license.AdditionalAttributes.Get(LicenseExtensions.ClientVersionEntityType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithCustomerName(this ILicenseBuilder builder, string licensee)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseEntityType, licensee } });
        }
        
        public static string GetAdditionalAttribute(this License license, string key)
        {
            // Parses the whole AssemblyHashes list on every call and returns null when the key is
            // not among its names.
            return license.GetAdditionalAttributes().GetValueOrDefault(key);
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType type)
        {
            // Stores the enum's integer value as text, the format GetLicenseType parses back.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseTypeEntityType, ((int)type).ToString() } });
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version productVersionValue)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { ClientVersionEntityType, productVersionValue.ToString() } });
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int maximumUsagesValue)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { MaximumUsagesEntityType, maximumUsagesValue.ToString() } });
        }
        
        public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder builder, int currentUsagesValue)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { CurrentUsagesEntityType, currentUsagesValue.ToString() } });
        }

        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version minimumClientVersionValue)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { MinimumClientVersionEntityType, minimumClientVersionValue.ToString() } });
        }
        
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset expirationDate)
        {
            // "O" writes the round-trip format with the offset, which GetExpirationDate parses
            // back.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { ExpirationEntityType, expirationDate.ToString("O") } });
        }
    }
}
