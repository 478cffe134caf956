/*
 * Extension helpers around Standard.Licensing: two validation-chain steps, getters that read
 * license fields or additional attributes stored under keys from Constants, and fluent builder
 * setters that write them back. Each With method changes the builder passed in and returns that
 * same instance so calls can be chained. Quantity doubles as the maximum user count, and the
 * creation date is not stored but derived from the expiration.
 */
using Standard.Licensing;
using Standard.Licensing.Validation;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string LicenseFieldOne;
        public static readonly string LicenseFieldTwo;
        public static readonly string LicenseFieldThree;
        public static readonly string LicenseFieldFour;
        public static readonly string LicenseFieldFive;
        public static readonly string LicenseFieldSix;
        public static readonly string LicenseFieldSeven;
        public static readonly string LicenseFieldEight;

        public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain signing, License license, string publicKey)
        {
            // The null-safe key comparison picks the branch: matching keys add a check that
            // Signature has length 88, differing keys add a failure whose message names both keys.
            var result = Equals(license.PublicKey, publicKey) ?
                signing.And().GuardThat(x => x.Signature).HasLengthEqualTo(88) :
                signing.And().ThrowError(x => new LicenseValidationFailure(string.Format("Online token public key {0} is different than local one {1}", license.PublicKey, publicKey)));
            // Added on both branches, and checked against the license's own PublicKey rather than
            // the publicKey argument.
            result = result.And().GuardThat(x => x.Signature)
                .IsValidRsaSignature(x => x.PublicKey).WithErrorMessage("Verification of the Signature failed.");
            return result;
        }
        
        public static IValidationChain ValidateLicense(this IStartValidationChain signing, License license)
        {
            // Only ParentId is checked, and only for length 36.
            return signing.And().GuardThat(x => x.ParentId).HasLengthEqualTo(36);
        }

        #region Non-primitive license properties

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license) => license.GetAdditionalAttribute<Version>(Constants.LicenseVersionKey);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this License license) => license.GetAdditionalAttribute(Constants.LicenseKeyKey);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductId(this ILicenseBuilder license) => license.GetBuilderAdditionalAttribute(Constants.LicenseKeyKey);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductId(this ILicenseBuilder license, string value)
        {
            // Stored under the same key GetProductId and GetBuilderProductId read, so a value
            // written here comes back through either.
            license.AdditionalAttributes.Set(Constants.LicenseKeyKey, value);
            return license;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license) => license.Expiration.AddYears(-1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license) => license.Expiration;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license) => license.Expiration;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license) => license.GetAdditionalAttribute<EyeLicenseType>(Constants.LicenseTypeKey);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license) => license.GetAdditionalAttribute<EyeLicenseType>(Constants.LicenseTypeKey);

        #endregion
        
        #region License properties
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) => license.AdditionalAttributes?.Dictionary;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license) => license.Quantity;
        
        /// <summary>
        /// Same stored value as GetQuantity; WithMaxUsers writes it through WithQuantity.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license) => license.Quantity;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license) => license.Customer.Name;

        /// <summary>
        /// Returns null when the license has no AdditionalAttributes; otherwise the result is
        /// whatever Get gives for the key.
        /// </summary>
        public static string GetAdditionalAttribute(this License license, string key) => license.AdditionalAttributes?.Get(key);

        public static string GetBuilderAdditionalAttribute(this ILicenseBuilder license, string key) => license.AdditionalAttributes?.Get(key);
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType value)
        {
            // Shares Constants.LicenseTypeKey with GetLicenseType and GetBuilderLicenseType, which
            // read the value back as EyeLicenseType.
            license.AdditionalAttributes.Set(Constants.LicenseTypeKey, value);
            return license;
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version value)
        {
            license.AdditionalAttributes.Set(Constants.LicenseVersionKey, value);
            return license;
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int value)
        {
            license.Quantity = value;
            return license;
        }
        
        public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder license, int value)
        {
            license.WithQuantity(value);
            return license;
        }

        public static ILicenseBuilder WithValidityDays(this ILicenseBuilder license, int value)
        {
            // Counts from the current UTC time at the call, not from any creation date: 30 sets
            // expiration 30 days after now, and a negative value sets it in the past.
            license.WithExpirationDate(DateTimeOffset.UtcNow.AddDays(value));
            return license;
        }

        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder license, Version value)
        {
            license.AdditionalAttributes.Set(Constants.MinimumVersionKey, value);
            return license;
        }

        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset value)
        {
            // Overwrites any earlier expiration, including one set by WithValidityDays; the last
            // call in the chain wins.
            license.Expiration = value;
            return license;
        }
        
        #endregion
    }
}
