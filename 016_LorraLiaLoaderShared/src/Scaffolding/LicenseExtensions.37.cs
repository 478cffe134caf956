/*
 * Stores and reads custom license data as named string attributes on Standard.Licensing licenses
 * and builders, and assembles a validation chain. Each With method writes one attribute on a
 * builder, and each Get method reads one back. Readers convert the text to Version,
 * DateTimeOffset, int or the license-type enum, falling back to null, default or LicenseTypes.Null
 * when it does not parse. A write and its matching read share one constant key, so they must stay
 * paired on it. Validation checks expiration, then the signature against a public key joined from
 * eight parts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Standard.Licensing;
using Standard.Licensing.Validation;
using LicenseTypes = LorraLia.Loader.Shared.Api.EyeLicenseType;
using System.Runtime.CompilerServices;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// AssertValidLicense joins the eight parts in order 1 through 8. Reordering or editing any
        /// part changes the key that every signature is checked against.
        /// </summary>
        public static readonly string PublicKeyPart1 = "<public-key-part-1>";
        public static readonly string PublicKeyPart2 = "<public-key-part-2>";
        public static readonly string PublicKeyPart3 = "<public-key-part-3>";
        public static readonly string PublicKeyPart4 = "<public-key-part-4>";
        public static readonly string PublicKeyPart5 = "<public-key-part-5>";
        public static readonly string PublicKeyPart6 = "<public-key-part-6>";
        public static readonly string PublicKeyPart7 = "<public-key-part-7>";
        public static readonly string PublicKeyPart8 = "<public-key-part-8>";

        /// <summary>
        /// nameof makes each key equal to its own constant name. Renaming a constant therefore
        /// changes the attribute key, and licenses written under the old name no longer match it.
        /// </summary>
        private const string LicenseTypeFeature = nameof(LicenseTypeFeature);
        private const string LicenseUserNameFeature = nameof(LicenseUserNameFeature);
        private const string LicenseeEmailFeature = nameof(LicenseeEmailFeature);
        private const string MaximumClientVersionFeature = nameof(MaximumClientVersionFeature);
        private const string MinimumClientVersionFeature = nameof(MinimumClientVersionFeature);
        private const string MaximumExpiredTimestampFeature = nameof(MaximumExpiredTimestampFeature);
        private const string IssuedDateFeature = nameof(IssuedDateFeature);
        private const string QuantityFeature = nameof(QuantityFeature);
        private const string MaxActivationsFeature = nameof(MaxActivationsFeature);
        private const string TrialDaysFeature = nameof(TrialDaysFeature);

        public static IValidationChain AssertValidLicenseWithKey(this IStartValidationChain startValidationChain, License license, string publicKey)
        {
            // Appends the expiration-date check and then the signature check against publicKey to
            // the chain.
            return startValidationChain.ExpirationDate().And().Signature(publicKey);
        }
        
        public static IValidationChain AssertValidLicense(this IStartValidationChain startValidationChain, License license)
        {
            // string.Concat joins the parts with no separator.
            return startValidationChain.AssertValidLicenseWithKey(license, string.Concat(PublicKeyPart1, PublicKeyPart2, PublicKeyPart3, PublicKeyPart4, PublicKeyPart5, PublicKeyPart6, PublicKeyPart7, PublicKeyPart8));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // Reads the maximum-client-version attribute, the same key WithProductVersion writes.
            // For example, "1.2" yields version 1.2, while "abc" or a missing value yields null.
            var versionString = license.GetProductFeature(MaximumClientVersionFeature);
            return Version.TryParse(versionString, out var version) ? version : null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            return license.GetProductFeature(LicenseUserNameFeature);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpiration(this License license)
        {
            var value = license.GetProductFeature(MaximumExpiredTimestampFeature);
            // default here equals DateTimeOffset.MinValue with zero offset. Callers receive it
            // when the attribute is absent or unparseable.
            return DateTimeOffset.TryParse(value, out var result) ? result : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssuedDate(this License license)
        {
            var value = license.GetProductFeature(IssuedDateFeature);
            // Reads the issued-date attribute with the same fallback as GetExpiration.
            return DateTimeOffset.TryParse(value, out var result) ? result : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpiration(this ILicenseBuilder license)
        {
            var value = license.GetBuilderProductFeature(MaximumExpiredTimestampFeature);
            // Reads back the value WithExpiration stored in "O" format, so the builder sees the
            // same instant and offset.
            return DateTimeOffset.TryParse(value, out var result) ? result : default;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static LicenseTypes GetLicenseType(this License license)
        {
            var strLicenseType = license.GetProductFeature(LicenseTypeFeature);
            // Enum.TryParse is case-sensitive here and also accepts numeric text. Anything else
            // maps to LicenseTypes.Null.
            return Enum.TryParse(strLicenseType, out LicenseTypes mode) ? mode : LicenseTypes.Null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static LicenseTypes GetBuilderLicenseType(this ILicenseBuilder builder)
        {
            var strLicenseType = builder.GetBuilderProductFeature(LicenseTypeFeature);
            // Same parse as GetLicenseType, applied to the builder's attributes before a license
            // is produced.
            return Enum.TryParse(strLicenseType, out LicenseTypes mode) ? mode : LicenseTypes.Null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetProductFeatures(this License license)
        {
            // Takes a snapshot of all attributes, so later changes to the license do not show up
            // in the returned dictionary.
            return license.AdditionalAttributes.GetAll().ToImmutableDictionary();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            var value = license.GetProductFeature(QuantityFeature);
            // Returns 0 when the attribute is absent or not an integer, so a stored 0 and a
            // missing value look the same.
            return int.TryParse(value, out var result) ? result : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxActivations(this License license)
        {
            var value = license.GetProductFeature(MaxActivationsFeature);
            // Same fallback as GetQuantity: missing or bad text reads as 0 activations.
            return int.TryParse(value, out var result) ? result : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeEmail(this License license)
        {
            return license.GetProductFeature(LicenseeEmailFeature);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderLicenseeName(this ILicenseBuilder builder)
        {
            return builder.GetBuilderProductFeature(LicenseUserNameFeature);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder builder, string value)
        {
            // Each With method adds its key through WithAdditionalAttributes and returns the
            // builder, so calls can be chained.
            return builder.WithAdditionalAttributes(attributes => attributes.Add(LicenseUserNameFeature, value));
        }

        public static string GetProductFeature(this License license, string key)
        {
            // Every license reader goes through here. Callers that parse treat a null result as
            // missing, because TryParse fails on it.
            return license.AdditionalAttributes.Get(key);
        }

        public static string GetBuilderProductFeature(this ILicenseBuilder builder, string key)
        {
            // Builder counterpart of GetProductFeature, used to inspect attributes before the
            // license exists.
            return builder.AdditionalAttributes.Get(key);
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, LicenseTypes value)
        {
            // Enum ToString writes the member name, which GetLicenseType and GetBuilderLicenseType
            // parse back.
            return builder.WithAdditionalAttributes(attributes => attributes.Add(LicenseTypeFeature, value.ToString()));
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value)
        {
            // Written under the maximum-client-version key that GetProductVersion reads. A null
            // Version throws here.
            return builder.WithAdditionalAttributes(attributes => attributes.Add(MaximumClientVersionFeature, value.ToString()));
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
        {
            // int.ToString formats with the current culture, and int.TryParse in GetQuantity reads
            // with it too.
            return builder.WithAdditionalAttributes(attributes => attributes.Add(QuantityFeature, value.ToString()));
        }
        
        public static ILicenseBuilder WithMaxActivations(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(attributes => attributes.Add(MaxActivationsFeature, value.ToString()));
        }

        public static ILicenseBuilder WithTrialDays(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(attributes => attributes.Add(TrialDaysFeature, value.ToString()));
        }

        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version value)
        {
            // Stored under a separate minimum-version key. GetProductVersion reads only the
            // maximum key.
            return builder.WithAdditionalAttributes(attributes => attributes.Add(MinimumClientVersionFeature, value.ToString()));
        }
        
        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset value)
        {
            // The "O" round-trip format keeps the offset and full precision. For example, an
            // instant at +02:00 is read back by GetExpiration still at +02:00.
            return builder.WithAdditionalAttributes(attributes => attributes.Add(MaximumExpiredTimestampFeature, value.ToString("O")));
        }
    }
}
