/*
 * Extension methods over Standard.Licensing licenses and license builders that read typed values
 * out of named attributes and add a machine-bound step to a validation chain. The static key
 * fields name the attributes each getter reads, so writers and readers of a license must agree on
 * them. ValidateLicense takes the machine id stored in the license and passes it to
 * WithHardwareBinding, which appends a MachineIdValidator. The remaining getters pull one
 * attribute or property each and parse it into a version, enum, integer or date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class LicenseExtensions
    {
        public static readonly string LicenseKeyPrefix;

        /// <summary>
        /// Attribute names used as keys into a license's additional attributes; each getter below
        /// reads one of them, so changing a value changes which stored attribute it returns.
        /// </summary>
        public static readonly string ProductKeyPrefix;
        public static readonly string SignatureKey;
        public static readonly string ChecksumKey;
        public static readonly string TokenKey;
        public static readonly string SecretKey;
        public static readonly string NonceKey;
        public static readonly string ClientKey;

        public static IValidationChain WithHardwareBinding(
            this IStartValidationChain chain,
            License license,
            string machineId)
        {
            // The license argument plays no part here; only machineId reaches the validator.
            return chain.ContinueWith(new MachineIdValidator(machineId));
        }
        
        public static IValidationChain ValidateLicense(
            this IStartValidationChain chain,
            License license)
        {
            // The id to check against is whatever the license stored under NonceKey.
            var machineId = license.GetAttribute(NonceKey);
            return chain.WithHardwareBinding(license, machineId);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // The version is parsed from the attribute stored under ProductKeyPrefix.
            return license.GetAttribute(ProductKeyPrefix).ParseVersion();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            // Returns the license's Guid Id as text, not a customer name.
            return license.Id.ToString();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            // An explicit date from GetExpirationDateOrDefault wins; otherwise a trial license
            // falls back to its Expiration and any other type gets DateTimeOffset.MaxValue, so a
            // non-trial license without a date never expires.
            return license.GetExpirationDateOrDefault() ?? 
                   (license.Type == LicenseType.Trial ? license.Expiration : DateTimeOffset.MaxValue);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license)
        {
            // An unset builder date yields default(DateTimeOffset), which equals
            // DateTimeOffset.MinValue.
            return license.ExpirationDate.GetValueOrDefault();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // The license kind is parsed from the attribute stored under SecretKey.
            return license.GetAttribute(SecretKey).ParseEnum<EyeLicenseType>();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
        {
            return license.GetBuilderAttribute(SecretKey).ParseEnum<EyeLicenseType>();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            // Keys are gathered first, then each is looked up again through GetAttribute; with the
            // case-insensitive comparer, two keys such as "Seats" and "seats" make ToDictionary
            // throw ArgumentException.
            return license.AdditionalAttributes.GetAll().Select(x => x.Key)
                .ToDictionary(x => x, license.GetAttribute, StringComparer.OrdinalIgnoreCase);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license)
        {
            // Maximum user count comes from the ChecksumKey attribute.
            return license.GetAttribute(ChecksumKey).ParseInt();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            // Quantity comes from the SignatureKey attribute.
            return license.GetAttribute(SignatureKey).ParseInt();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this License license)
        {
            // Product id is taken from the customer's name.
            return license.Customer.Name;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductId(this ILicenseBuilder license)
        {
            // On a builder the product id is read from the ClientKey attribute instead.
            return license.GetBuilderAttribute(ClientKey);
        }
    }
}
