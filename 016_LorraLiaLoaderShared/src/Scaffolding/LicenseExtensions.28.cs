using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Google.Protobuf.WellKnownTypes;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Attribute keys and helpers for license attributes. Each builder helper adds one key/value
    /// pair. Readers must use the same key strings.
    /// </summary>
    public static class LicenseExtensions
    {
        public static readonly string LicenseFieldOne = "min-version";
        public static readonly string LicenseFieldTwo = "max-version";
        public static readonly string LicenseFieldThree = "type";
        public static readonly string LicenseFieldFour = "machine-id";
        public static readonly string LicenseFieldFive = "User";
        public static readonly string LicenseFieldSix = "Metadata";
        public static readonly string LicenseFieldSeven = "Trial-Counter";
        public static readonly string LicenseFieldEight = "UserName";

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetEmail(this License license) => license.Customer.Email;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) => new Dictionary<string, string>(license.AdditionalAttributes.GetAll());

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license) => license.Quantity;

        /// <summary>
        /// The UserName attribute is preferred and the customer email is the fallback. When both
        /// are null it throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license) => (license.GetAdditionalAttributes().TryGetValue(LicenseFieldEight, out var userName) ? userName : license.GetEmail())
            ?? throw new InvalidLicenseException($"Failed to extract username for license");

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductName(this ILicenseBuilder license, string machineId) => license.WithAdditionalAttribute($"{LicenseFieldFour}", machineId);

        /// <summary>
        /// Unlike the other readers, this throws rather than returning null. The message lists
        /// every key present so a mismatched name is easy to diagnose.
        /// </summary>
        public static string GetAttribute(this License license, string propName)
        {
            if (!license.AdditionalAttributes.Contains(propName))
            {
                throw new InvalidLicenseException($"Field {propName} not found in license, all properties: {string.Join(", ", license.GetAdditionalAttributes().Keys)}");
            }

            return license.AdditionalAttributes.Get(propName);
        }
        
        /// <summary>
        /// "D" stores the enum's numeric value rather than its name, so renaming members keeps
        /// stored licenses readable.
        /// </summary>
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType licenseType) => license.WithAdditionalAttribute(LicenseFieldThree, licenseType.ToString("D"));

        public static ILicenseBuilder WithMinVersion(this ILicenseBuilder license, Version minVersion) => license.WithAdditionalAttribute(LicenseFieldOne, $"{minVersion.Major}.{minVersion.Minor}");
        
        public static ILicenseBuilder WithUserData(this ILicenseBuilder license, int customData) => license.WithAdditionalAttribute(LicenseFieldFive, customData.ToString());
        
        public static ILicenseBuilder WithTrialCounter(this ILicenseBuilder license, int trialCounter) => license.WithAdditionalAttribute(LicenseFieldSeven, trialCounter.ToString());
        
        public static ILicenseBuilder WithMetadata(this ILicenseBuilder license, int metadata) => license.WithAdditionalAttribute(LicenseFieldSix, metadata.ToString());
        
        public static ILicenseBuilder WithMaxVersion(this ILicenseBuilder license, Version maxVersion) => license.WithAdditionalAttribute(LicenseFieldTwo, $"{maxVersion.Major}.{maxVersion.Minor}");

        public static ILicenseBuilder WithExpiryDate(this ILicenseBuilder license, DateTimeOffset expiryDate) => license
            .WithAdditionalAttribute(LicenseFieldTwo, expiryDate.ToString());

        private static ILicenseBuilder WithAdditionalAttribute(this ILicenseBuilder license, string key, string value) => license
            .WithAdditionalAttributes(new Dictionary<string, string> { { key, value } });
    }
}
