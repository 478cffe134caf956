/*
 * Extension methods that read and write license data on Standard.Licensing licenses and builders.
 * Most values are strings in the license's additional attributes, each under one of the ConfigKey
 * fields. The With… methods store them, and the Get… methods on a License or builder read and
 * parse them back, with dates in LicenseConstants.DateFormat on both sides. Builder reads go
 * through the same configuration callbacks the builder uses for writing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// Attribute names shared by writers and readers; a getter finds a value only under the
        /// field its setter used, e.g. ConfigKey4 for the expiration date.
        /// </summary>
        public static readonly string ConfigKey1;
        public static readonly string ConfigKey2;
        public static readonly string ConfigKey3;
        public static readonly string ConfigKey4;
        public static readonly string ConfigKey5;
        public static readonly string ConfigKey6;
        public static readonly string ConfigKey7;
        public static readonly string ConfigKey8;

        /// <summary>
        /// The incoming chain is not used; a new builder constructed with the hardware id produces
        /// the returned chain.
        /// </summary>
        public static IValidationChain ValidateProduct(this IStartValidationChain startValidationChain, License license, string hardwareId)
        {
            var builder = new EyeLicenseValidationChainBuilder(hardwareId);
            return builder.ValidateLicense(license);
        }
        
        /// <summary>
        /// Same as ValidateProduct, but the builder is made without a hardware id.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain startValidationChain, License license)
        {
            var builder = new EyeLicenseValidationChainBuilder();
            return builder.ValidateLicense(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // A missing attribute yields default, which is null for Version; a malformed string
            // makes Version.Parse throw.
            var literal = license.AdditionalAttributes.Get(ConfigKey1);
            var result = literal != null ? Version.Parse(literal) : default;
            return result;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            return license.AdditionalAttributes.Get(ConfigKey2);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            // ParseExact needs exactly the LicenseConstants.DateFormat pattern that
            // WithExpirationDate writes; a missing attribute (null) or any other format throws
            // rather than returning a default.
            var literal = license.AdditionalAttributes.Get(ConfigKey4);
            return DateTimeOffset.ParseExact(literal, LicenseConstants.DateFormat, null);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license)
        {
            // Follows the same parsing rule as GetExpirationDate, so a missing or differently
            // formatted issue date throws.
            var literal = license.AdditionalAttributes.Get(ConfigKey5);
            return DateTimeOffset.ParseExact(literal, LicenseConstants.DateFormat, null);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license)
        {
            // Reads the raw value through GetBuilderAttribute, then parses it like
            // GetExpirationDate.
            var literal = license.GetBuilderAttribute(ConfigKey4);
            return DateTimeOffset.ParseExact(literal, LicenseConstants.DateFormat, null);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var literal = license.AdditionalAttributes.Get(ConfigKey7);
            // Null or empty gives the enum's zero value; otherwise Enum.Parse accepts a member
            // name such as the one WithLicenseType stores, and throws on an unknown name.
            var result = !string.IsNullOrEmpty(literal) ? Enum.Parse<EyeLicenseType>(literal) : default;
            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
        {
            var literal = license.GetBuilderAttribute(ConfigKey7);
            var result = !string.IsNullOrEmpty(literal) ? Enum.Parse<EyeLicenseType>(literal) : default;
            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static System.Collections.Generic.IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            // Names and values are two ';'-separated lists matched by position: names "a;b" with
            // values "1;2;3" give {a=1, b=2}, because Zip stops at the shorter list.
            var names = license.AdditionalAttributes.Get(ConfigKey6);
            var values = license.AdditionalAttributes.Get(ConfigKey8);

            if (names == null || values == null)
            {
                return new System.Collections.Generic.Dictionary<string, string>();
            }

            // A repeated name makes ToDictionary throw.
            var result = names
                .Split(';')
                .Zip(values.Split(';'), (x, y) => new {Name = x, Value = y})
                .ToDictionary(x => x.Name, x => x.Value);

            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            return license.Quantity;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetProductCount(this License license)
        {
            // Alias for GetQuantity, matching WithProductCount on the builder side.
            return GetQuantity(license);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            return license.Customer.Name;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderCustomerEmail(this ILicenseBuilder license)
        {
            string result = default;
            // The email leaves the callback through the captured result variable, so it stays null
            // unless the builder invokes the callback.
            license.LicensedTo(x => result = x.Email);
            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithAttribute(this ILicenseBuilder license, string username)
        {
            // Despite the parameter name, the value becomes the customer's Name.
            license.LicensedTo(x => x.Name = username);
            return license;
        }

        public static string GetAttribute(this License license, string metadataName)
        {
            // Checking Contains first makes a missing name return null without calling Get.
            if (license.AdditionalAttributes.Contains(metadataName))
            {
                return license.AdditionalAttributes.Get(metadataName);
            }

            return default;
        }

        public static string GetBuilderAttribute(this ILicenseBuilder license, string metadataName)
        {
            string result = default;
            // The builder has no direct read, so the lambda captures result and, when the builder
            // runs it, assigns the stored value or null if the name is absent.
            license.WithAdditionalAttributes(x => result = x.Contains(metadataName) ? x.Get(metadataName) : default);
            return result;
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            // Stores the enum member name, which GetLicenseType and GetBuilderLicenseType parse
            // back.
            builder.WithAdditionalAttributes(x => x.Add(ConfigKey7, licenseType.ToString()));
            return builder;
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
        {
            builder.WithAdditionalAttributes(x => x.Add(ConfigKey1, version.ToString()));
            return builder;
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int simultaneousRuns)
        {
            // WithQuantity calls WithProductCount, which sets the builder's maximum utilization.
            builder.WithProductCount(simultaneousRuns);
            return builder;
        }
        
        public static ILicenseBuilder WithProductCount(this ILicenseBuilder builder, int cloudMaxSimultaneousRuns)
        {
            builder.WithMaximumUtilization(cloudMaxSimultaneousRuns);
            return builder;
        }

        public static ILicenseBuilder WithFeatureCount(this ILicenseBuilder builder, int versionChecksRemaining)
        {
            builder.WithAdditionalAttributes(x => x.Add(ConfigKey6, versionChecksRemaining.ToString()));
            return builder;
        }

        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version version)
        {
            builder.WithAdditionalAttributes(x => x.Add(ConfigKey8, version.ToString()));
            return builder;
        }
        
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset expirationDate)
        {
            // Formatted with LicenseConstants.DateFormat so that GetExpirationDate and
            // GetBuilderExpirationDate can parse it exactly.
            builder.WithAdditionalAttributes(x => x.Add(ConfigKey4, expirationDate.ToString(LicenseConstants.DateFormat)));
            return builder;
        }
    }
}
