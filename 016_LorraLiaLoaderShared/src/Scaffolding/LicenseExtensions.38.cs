/*
 * Stores custom license fields as string attributes on a Standard.Licensing license or builder,
 * and reads them back. Also builds validation chains that check expiry and a machine match. Each
 * With* method writes one attribute under one of the static keys, and the matching Get* method
 * parses it back. Writer and reader must therefore share both the key and the text format. Getters
 * on a built License read AdditionalAttributes, while the builder getters read not-yet-built
 * attributes through GetBuilderAttribute.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IdentityModel.Tokens.Jwt;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Security.Cryptography;
using Standard.Licensing.Validation;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// Writers and readers pair up by the key they use, not by the key's name. CreationDateKey
        /// carries the product version, ProductNameKey the expiration date, and QuantityKey the
        /// value that ValidateWithKey compares with the hwid.
        /// </summary>
        public static readonly string LicenseTypeKey;
        public static readonly string ProductVersionKey;
        public static readonly string ProductNameKey;
        public static readonly string CreationDateKey;
        public static readonly string ExpirationDateKey;
        public static readonly string QuantityKey;
        public static readonly string CustomerNameKey;
        public static readonly string AttributesKey;

        public static IValidationChain ValidateWithKey(this IStartValidationChain chain, License license, string hwid)
        {
            // Runs the library's expiration check, then a second check on GetExpirationDate,
            // compared with DateTime.Now as an instant. The last assertion requires the
            // QuantityKey attribute to equal hwid exactly and case-sensitively. For example, a
            // license built with WithCustomerName("A1") passes only for hwid "A1".
            return chain.ExpirationDate()
                .And()
                .AssertThat(x => GetExpirationDate(license) >= DateTime.Now, new GeneralValidationFailure { Message = "License has expired" })
                .And()
                .AssertThat(x => license.AdditionalAttributes.Get(QuantityKey) == hwid, new GeneralValidationFailure { Message = "License is issued for another machine" });
        }

        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            // Same two expiry checks as ValidateWithKey, without the machine match.
            return chain.ExpirationDate()
                .And()
                .AssertThat(x => GetExpirationDate(license) >= DateTime.Now, new GeneralValidationFailure { Message = "License has expired" });
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // Throws if the CreationDateKey attribute is missing or not a version string.
            // WithProductVersion writes it with Version.ToString, for example 1.2.3, which Parse
            // reads back.
            return Version.Parse(license.AdditionalAttributes.Get(CreationDateKey));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            // Returns the raw LicenseTypeKey text, the same attribute that GetLicenseType parses
            // into an enum.
            return license.AdditionalAttributes.Get(LicenseTypeKey);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            // Reads the ProductNameKey attribute written by WithExpirationDate. It throws when the
            // attribute is missing or unparsable, whereas GetExpirationDate falls back instead.
            return DateTimeOffset.Parse(license.AdditionalAttributes.Get(ProductNameKey));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            // TryParse lets a license with no attribute, or with unreadable text, fall back to the
            // library's own Expiration instead of throwing.
            if (DateTimeOffset.TryParse(license.AdditionalAttributes.Get(ProductNameKey), out var result))
            {
                return result;
            }
            
            return license.Expiration;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder)
        {
            // A builder without the attribute reports DateTimeOffset.MaxValue, meaning no expiry.
            // The attribute is read twice, through two separate GetBuilderAttribute calls.
            return (builder.GetBuilderAttribute(ProductNameKey)) == null ? DateTimeOffset.MaxValue : DateTimeOffset.Parse(builder.GetBuilderAttribute(ProductNameKey));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // A missing attribute throws IndexOutOfRangeException naming the key. A present value
            // is handed to ParseEnum.
            return license.AdditionalAttributes.Get(LicenseTypeKey)?.ParseEnum<EyeLicenseType>() ?? throw new IndexOutOfRangeException($"license does not have attribute {LicenseTypeKey}");
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder)
        {
            // Unlike the License variant, a missing attribute defaults to EyeLicenseType.Free
            // rather than throwing.
            return (builder.GetBuilderAttribute(LicenseTypeKey)?.ParseEnum<EyeLicenseType>()) ?? EyeLicenseType.Free;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            // Copies every attribute into a new immutable dictionary, so later changes to the
            // license's attributes do not show up in the result.
            return license.AdditionalAttributes.GetAll().ToImmutableDictionary();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            // int.Parse throws on a missing or non-numeric CustomerNameKey value. WithQuantity
            // writes that value with int.ToString.
            return int.Parse(license.AdditionalAttributes.Get(CustomerNameKey));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetSeatCount(this License license)
        {
            // Same parsing and failure rules as GetQuantity, but for the AttributesKey value that
            // WithSeatCount writes.
            return int.Parse(license.AdditionalAttributes.Get(AttributesKey));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            // Returns the QuantityKey attribute, the same value that ValidateWithKey compares with
            // the hwid.
            return license.AdditionalAttributes.Get(QuantityKey);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderCustomerName(this ILicenseBuilder builder)
        {
            return builder.GetBuilderAttribute(QuantityKey);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithCustomerName(this ILicenseBuilder builder, string hwid)
        {
            // Wraps the value in a one-entry dictionary for WithAdditionalAttributes and returns
            // that call's result for chaining. The With* methods below follow the same pattern for
            // their own keys.
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { QuantityKey, hwid },
            });
        }

        public static string GetAttribute(this License license, string key)
        {
            return license.AdditionalAttributes.Get(key);
        }

        public static string GetBuilderAttribute(this ILicenseBuilder builder, string key)
        {
            string result = null;
            // The callback overload exposes the builder's current attributes, and the lambda
            // copies the wanted value into the captured local. This relies on the callback running
            // before this call returns.
            builder.WithAdditionalAttributes(attributes => result = attributes.Get(key));
            return result;
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            // Stores the enum member's name, for example Free, which GetLicenseType and
            // GetBuilderLicenseType parse back.
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { LicenseTypeKey, licenseType.ToString() },
            });
        }

        /// <summary>
        /// Stored under CreationDateKey, the key that GetProductVersion parses.
        /// </summary>
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version appVersionMin)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { CreationDateKey, appVersionMin.ToString() },
            });
        }
        
        /// <summary>
        /// Stored under CustomerNameKey as decimal text, which GetQuantity parses back.
        /// </summary>
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int loaderVersionMin)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { CustomerNameKey, loaderVersionMin.ToString() },
            });
        }
        

        /// <summary>
        /// Stored under AttributesKey as decimal text, which GetSeatCount parses back.
        /// </summary>
        public static ILicenseBuilder WithSeatCount(this ILicenseBuilder builder, int loaderVersionMax)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { AttributesKey, loaderVersionMax.ToString() },
            });
        }

        /// <summary>
        /// Stores the number as decimal text under ProductVersionKey.
        /// </summary>
        public static ILicenseBuilder WithTrialDays(this ILicenseBuilder builder, int accuracy)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { ProductVersionKey, accuracy.ToString() },
            });
        }

        /// <summary>
        /// Stores the version's ToString text under ExpirationDateKey.
        /// </summary>
        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version appVersionMax)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { ExpirationDateKey, appVersionMax.ToString() },
            });
        }

        /// <summary>
        /// Writes ProductNameKey in the current culture's default format, which GetExpirationDate,
        /// GetCreationDate and GetBuilderExpirationDate parse back. Parsing under the same culture
        /// round-trips to the whole second, dropping fractions of a second.
        /// </summary>
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset duration)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                { ProductNameKey, duration.ToString() },
            });
        }
    }
}
