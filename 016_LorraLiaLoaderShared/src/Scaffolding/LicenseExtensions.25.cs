using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Getters and builders here must use the same attribute keys, or values written by one side
    /// read back as missing.
    /// </summary>
    public static class LicenseExtensions
    {
        public static readonly string SettingKeyOne;
        public static readonly string SettingKeyTwo;
        public static readonly string SettingKeyThree;
        public static readonly string SettingKeyFour;
        public static readonly string SettingKeyFive;
        public static readonly string SettingKeySix;
        public static readonly string SettingKeySeven;
        public static readonly string SettingKeyEight;

        /// <summary>
        /// Ordinal comparison of the license's hardware-id attribute with the given id. If both are
        /// null, the check passes.
        /// </summary>
        public static IValidationChain ValidateWithMessage(this IStartValidationChain self, License license, string hwid)
        {
            return self
                .AssertThat(x => string.Equals(license.GetAttribute(SettingKeyFive), hwid), new GeneralValidationFailure { Message = "Trying to use license obtained for different HWID" });
        }

        /// <summary>
        /// Checks the license against the hardware id of the machine running this code.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain self, License license)
        {
            return self.ValidateWithMessage(license, Hwid.GetHardwareId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // A missing or unparsable attribute yields 0.0.0 instead of throwing.
            return Version.TryParse(license.GetAttribute(SettingKeyFour), out var version) ? version : new Version(0, 0, 0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            return license.Customer.Name;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            return license.Expiration;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // A missing or unknown attribute value yields the enum's default member.
            return Enum.TryParse(license.GetAttribute(SettingKeyThree), out EyeLicenseType type) ? type : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return new ReadOnlyDictionary<string, string>(license.AdditionalAttributes.GetAll());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            // A missing or non-numeric attribute yields 0.
            return int.TryParse(license.GetAttribute(SettingKeyOne), out var quantity) ? quantity : 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetEmail(this License license)
        {
            return license.Customer.Email;
        }

        public static string GetAttribute(this License license, string key)
        {
            return license.AdditionalAttributes.Get(key);
        }

        /// <summary>
        /// Stored as UTC, so an offset of +02:00 at 12:00 becomes 10:00 UTC.
        /// </summary>
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset date)
        {
            return license.ExpiresAt(date.UtcDateTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithEmail(this ILicenseBuilder license, string email)
        {
            return license.LicensedTo(customer => customer.Email = email);
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType type)
        {
            // Stored by enum name, which is the text GetLicenseType parses back.
            return license.WithAdditionalAttributes(x => x.Add(SettingKeyThree, type.ToString()));
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int quantity)
        {
            return license.WithAdditionalAttributes(x => x.Add(SettingKeyOne, $"{quantity}"));
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version productVersion)
        {
            return license.WithAdditionalAttributes(x => x.Add(SettingKeyFour, productVersion.ToString()));
        }
    }
}
