/*
 * Stores and reads typed licence data in the string-to-string AdditionalAttributes map of a
 * Standard.Licensing License or ILicenseBuilder. It also adds two checks to a validation chain.
 * Each With method writes a value under a fixed key as text. The matching Get method parses that
 * text back and falls back to a default when the key is absent. Many getters exist in pairs, one
 * for a signed License and one for a builder, so the same data can be inspected before and after
 * signing. The key constants and formats are shared between writers and readers, so changing one
 * breaks reading of licences already issued.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Prism;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Validation;
using StringExtensions = TordaLor.StringExtensions;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string VersionAttributeKey = "version";

        public static readonly string HardwareIdAttributeKey = "hwid";
        public static readonly string UserIdAttributeKey = "userId";

        public static readonly string RolesAttributeKey = "roles";

        /// <summary>
        /// These keys are taken from EyeLicense property names through nameof, so renaming those
        /// properties silently changes the stored key strings.
        /// </summary>
        public static readonly string MaximumComputersAttributeKey = nameof(EyeLicense.MaximumComputers);
        public static readonly string ActiveSessionsAttributeKey = nameof(EyeLicense.ActiveSessions);
        public static readonly string ActiveComputersAttributeKey = nameof(EyeLicense.ActiveComputers);
        public static readonly string LicenseTypeAttributeKey = nameof(EyeLicense.EyeLicenseType);

        public static readonly string StartsAtAttributeKey = nameof(EyeLicense.StartsAt);
        /// <summary>
        /// This is the same format as EyeSecurityConfig.DefaultDateFormat, with five fraction
        /// digits, so start times keep a precision of ten microseconds.
        /// </summary>
        public static readonly string StartsAtDateFormat = EyeSecurityConfig.DefaultDateFormat;

        /// <summary>
        /// Absent or unparsable values, matched case-sensitively by Enum.TryParse, both return the
        /// enum's zero value instead of throwing.
        /// </summary>
        public static ProductType GetProductType([NotNull] this License license)
        {
            if (license.AdditionalAttributes.TryGetValue(nameof(EyeLicense.ProductType), out var rawValue)
                && Enum.TryParse<ProductType>(rawValue, out var result))
            {
                return result;
            }

            return default;
        }

        /// <summary>
        /// The null-conditional Add skips silently when the builder has no attribute map, so
        /// nothing is recorded and no error is raised.
        /// </summary>
        public static ILicenseBuilder WithProductType([NotNull] this ILicenseBuilder builder, ProductType productType)
        {
            builder.AdditionalAttributes?.Add(nameof(EyeLicense.ProductType), productType.ToString());
            return builder;
        }

        /// <summary>
        /// The match is ordinal and case-insensitive but does not trim, unlike GetUsername, so "Bob
        /// " does not match "bob".
        /// </summary>
        public static IValidationChain LicenseUsername(this IStartValidationChain instance, License license, string expectedUsername)
        {
            return instance.AssertThat(
                _ => StringComparer.OrdinalIgnoreCase.Compare(license.Customer.Name, expectedUsername) == 0,
                new AssertValidationFailure("License Username does not match provided username"));
        }

        /// <summary>
        /// Only the major parts are compared. For example, with an assembly version of 3.2, a
        /// licence marked "3.7" passes and one marked "4.0" fails. A licence with no version
        /// attribute gets the assembly's own major.minor from GetApplicationVersion and always
        /// passes.
        /// </summary>
        public static IValidationChain ApplicationVersion(this IStartValidationChain instance, License license)
        {
            return instance.AssertThat(
                _ => Assert(license),
                new AssertValidationFailure("License Application version does not match current application version or is incorrect"));

            static bool Assert(License license)
            {
                return license.GetApplicationVersion().Major == EyeSecurityConfig.VersionDefault;
            }
        }

        /// <summary>
        /// A present but malformed version string makes Version.Parse throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetApplicationVersion(this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(VersionAttributeKey, out var rawValue))
            {
                return Version.Parse(EyeSecurityConfig.VersionDefaultString);
            }
            return Version.Parse(rawValue);
        }

        /// <summary>
        /// Throws when the customer or name is null, or when the trimmed name is empty under
        /// NullIfEmpty; otherwise it returns the trimmed name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [NotNull]
        public static string GetUsername([NotNull] this License license)
        {
            return license.Customer?.Name?.Trim()?.NullIfEmpty() ?? throw new InvalidOperationException("License Username is Empty");
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpiration([NotNull] this License license)
        {
            return license.Expiration;
        }

        /// <summary>
        /// A missing value returns DateTimeOffset.MinValue, meaning the licence has no start
        /// restriction.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetStartsAt([NotNull] this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(StartsAtAttributeKey, out var rawValue))
            {
                return DateTimeOffset.MinValue;
            }
            // The text holds no offset, so AssumeUniversal treats it as UTC and AdjustToUniversal
            // gives a zero-offset result; text that does not match the format exactly throws.
            return DateTimeOffset.ParseExact(rawValue, StartsAtDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetStartsAt(this ILicenseBuilder licenseBuilder)
        {
            if (!licenseBuilder.AdditionalAttributes.TryGetValue(StartsAtAttributeKey, out var rawValue))
            {
                return DateTimeOffset.MinValue;
            }
            return DateTimeOffset.ParseExact(rawValue, StartsAtDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// The enum name is parsed ignoring case, but an unknown name throws; only a missing key
        /// returns the zero value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(LicenseTypeAttributeKey, out var rawValue))
            {
                return default;
            }
            return Enum.Parse<EyeLicenseType>(rawValue, true);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this ILicenseBuilder licenseBuilder)
        {
            if (!licenseBuilder.AdditionalAttributes.TryGetValue(LicenseTypeAttributeKey, out var rawValue))
            {
                return default;
            }
            return Enum.Parse<EyeLicenseType>(rawValue, true);
        }
        
        /// <summary>
        /// Returns the whole attribute map, including internal keys such as version, roles and
        /// hardware id, not only product entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetProductFeatures(this License license)
        {
            return license.AdditionalAttributes;
        }

        /// <summary>
        /// A missing key returns 0, while non-numeric text makes int.Parse throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaximumComputers(this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(MaximumComputersAttributeKey, out var rawValue))
            {
                return default;
            }
            return int.Parse(rawValue);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetActiveComputers(this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(ActiveComputersAttributeKey, out var rawValue))
            {
                return default;
            }
            return int.Parse(rawValue);
        }
        
        /// <summary>
        /// A value is returned only when it parses as an IP address; any other stored text, or a
        /// missing key, gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetHardwareId(this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(HardwareIdAttributeKey, out var rawValue) || !IPAddress.TryParse(rawValue, out var _))
            {
                return null;
            }
            return rawValue;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetHardwareId(this ILicenseBuilder licenseBuilder)
        {
            if (!licenseBuilder.AdditionalAttributes.TryGetValue(HardwareIdAttributeKey, out var rawValue) || !IPAddress.TryParse(rawValue, out var _))
            {
                return null;
            }
            return rawValue;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithHardwareId(this ILicenseBuilder builder, string hardwareId)
        {
            builder.AdditionalAttributes?.Add(HardwareIdAttributeKey, hardwareId);
            return builder;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetUserId(this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(UserIdAttributeKey, out var rawValue))
            {
                return null;
            }
            return rawValue;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetUserId(this ILicenseBuilder licenseBuilder)
        {
            if (!licenseBuilder.AdditionalAttributes.TryGetValue(UserIdAttributeKey, out var rawValue))
            {
                return null;
            }
            return rawValue;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithUserId(this ILicenseBuilder builder, string userId)
        {
            builder.AdditionalAttributes?.Add(UserIdAttributeKey, userId);
            return builder;
        }

        /// <summary>
        /// Roles are stored as one comma-separated string; blank pieces are dropped. For example,
        /// "admin,,beta" yields [admin, beta], and a value with no non-blank piece yields an empty
        /// array.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ImmutableArray<string> GetRoles(this License license)
        {
            if (!license.AdditionalAttributes.TryGetValue(RolesAttributeKey, out var rawRoles)
                || rawRoles.SplitSafe(',').Where(x => !StringExtensions.IsNullOrWhitespace(x)).EmptyIfNull().ToArray() is not {Length: > 0} roles)
            {
                return ImmutableArray<string>.Empty;
            }
            return roles.ToImmutableArray();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ImmutableArray<string> GetRoles(this ILicenseBuilder licenseBuilder)
        {
            if (!licenseBuilder.AdditionalAttributes.TryGetValue(RolesAttributeKey, out var rawRoles)
                || rawRoles.SplitSafe(',').Where(x => !StringExtensions.IsNullOrWhitespace(x)).EmptyIfNull().ToArray() is not {Length: > 0} roles)
            {
                return ImmutableArray<string>.Empty;
            }
            return roles.ToImmutableArray();
        }
        
        /// <summary>
        /// Blank roles are filtered out before joining with ToCsv, so GetRoles reads back the
        /// non-blank roles.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithRoles(this ILicenseBuilder builder, IEnumerable<string> roles)
        {
            builder.AdditionalAttributes?.Add(RolesAttributeKey, roles.EmptyIfNull().Where(x => !StringExtensions.IsNullOrWhitespace(x)).ToCsv());
            return builder;
        }
        
        public static string GetAttribute([NotNull] this License license, string key)
        {
            return license.AdditionalAttributes.TryGetValue(key, out var rawValue) ? rawValue : null;
        }
        
        public static string GetAttribute([NotNull] this ILicenseBuilder licenseBuilder, string key)
        {
            return licenseBuilder.AdditionalAttributes.TryGetValue(key, out var rawValue) ? rawValue : null;
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            builder.AdditionalAttributes?.Add(LicenseTypeAttributeKey, licenseType.ToString());
            return builder;
        }

        /// <summary>
        /// Writes only major.minor, for example "3.2" for version 3.2.5, under the same key that
        /// WithVersion uses, so a builder should get only one of the two.
        /// </summary>
        public static ILicenseBuilder WithApplicationVersion(this ILicenseBuilder builder, Version version)
        {
            builder.AdditionalAttributes?.Add(VersionAttributeKey, version.ToString(2));
            return builder;
        }

        /// <summary>
        /// These writers call Add without the null-conditional, so unlike WithProductType they
        /// throw when the builder has no attribute map.
        /// </summary>
        public static ILicenseBuilder WithMaximumComputers(this ILicenseBuilder builder, int value)
        {
            builder.AdditionalAttributes.Add(MaximumComputersAttributeKey, value.ToString());
            return builder;
        }

        public static ILicenseBuilder WithActiveSessions(this ILicenseBuilder builder, int value)
        {
            builder.AdditionalAttributes.Add(ActiveSessionsAttributeKey, value.ToString());
            return builder;
        }

        public static ILicenseBuilder WithActiveComputers(this ILicenseBuilder builder, int value)
        {
            builder.AdditionalAttributes.Add(ActiveComputersAttributeKey, value.ToString());
            return builder;
        }

        /// <summary>
        /// Unlike WithApplicationVersion, this writes the full version text; ApplicationVersion
        /// still compares only the major part.
        /// </summary>
        public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version version)
        {
            builder.AdditionalAttributes.Add(VersionAttributeKey, version.ToString());
            return builder;
        }

        /// <summary>
        /// The date is converted to UTC before formatting, which matches the AssumeUniversal
        /// parsing in GetStartsAt.
        /// </summary>
        public static ILicenseBuilder WithStartsAt(this ILicenseBuilder builder, DateTimeOffset date)
        {
            builder.AdditionalAttributes.Add(StartsAtAttributeKey, date.UtcDateTime.ToString(StartsAtDateFormat));
            return builder;
        }
    }
}
