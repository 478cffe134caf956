/*
 * Adds one-line readers for a license's customer name, expiry and "Product" feature, plus a
 * builder step that records an expiry.
 */
using System;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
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
        /// AggressiveInlining asks the JIT to inline these single-expression accessors at each call
        /// site.
        /// </summary>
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
        
        /// <summary>
        /// The feature lookup result is cast to string, so a non-string value under "Product"
        /// throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            return (string) license.GetFeature("Product");
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductName(this ILicenseBuilder builder)
        {
            return (string) builder.GetFeature("Product");
        }

        /// <summary>
        /// The expiry is stored twice: converted to UTC for ExpiresAt, and unchanged with its
        /// offset under the attribute key "GetExpirationDate". For example, 10:00 at offset +02:00
        /// is passed to ExpiresAt as 08:00 UTC.
        /// </summary>
        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset value)
        {
            return builder.ExpiresAt(value.UtcDateTime)
                .WithAdditionalAttribute(nameof(GetExpirationDate), value);
        }
    }
}
