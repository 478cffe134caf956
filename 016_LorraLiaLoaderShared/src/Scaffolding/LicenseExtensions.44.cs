/*
 * Extension methods for Standard.Licensing that store and read custom license attributes and add
 * two validation checks. Each With method writes its value into the builder's attributes under a
 * key equal to its own method name, and the matching Get methods read that same key from a License
 * or from a builder. Because the keys come from nameof, renaming a With method changes the stored
 * key, and its getters then stop finding values in licenses written earlier. The Assert methods
 * compare the license under validation with a reference license.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using JetBrains.Annotations;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// These hold text forms: the Status property name and seven LicenseValidationStatus member
        /// names, since an enum's ToString gives the member name, for example LicenseValid becomes
        /// "LicenseValid".
        /// </summary>
        public static readonly string LicenseFieldOne = nameof(ValidationResult.Status);
        public static readonly string LicenseFieldTwo = LicenseValidationStatus.LicenseRevoked.ToString();
        public static readonly string LicenseFieldThree = LicenseValidationStatus.LicenseValid.ToString();
        public static readonly string LicenseFieldFour = LicenseValidationStatus.LicenseExpired.ToString();
        public static readonly string LicenseFieldFive = LicenseValidationStatus.LicenseVersionInvalid.ToString();
        public static readonly string LicenseFieldSix = LicenseValidationStatus.LicenseTypeInvalid.ToString();
        public static readonly string LicenseFieldSeven = LicenseValidationStatus.LicenseProductActivationMissing.ToString();
        public static readonly string LicenseFieldEight = LicenseValidationStatus.LicenseAllowedMachinesInvalid.ToString();

        /// <summary>
        /// Passes only when the validated license's attribute under key equals the reference
        /// license's value for that key; any mismatch makes the chain report
        /// LicenseProductActivationMissing.
        /// </summary>
        public static IValidationChain AssertLicenseValue(this IStartValidationChain chain, License license, string key)
        {
            return chain.Must((x) => x.AdditionalAttributes.TryGet(key) == license.AdditionalAttributes.TryGet(key), LicenseValidationStatus.LicenseProductActivationMissing);
        }
        
        /// <summary>
        /// Binds validation to one specific license: a license with any other Id fails with
        /// LicenseProductActivationMissing.
        /// </summary>
        public static IValidationChain AssertLicense(this IStartValidationChain chain, License license)
        {
            return chain.Must((x) => x.Id == license.Id, LicenseValidationStatus.LicenseProductActivationMissing);
        }

        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // Reads back the text written by WithProductVersion: a Version of 1.2.3 is stored as
            // "1.2.3" and parses to 1.2.3 again. Version.Parse throws on a null or malformed
            // value.
            return Version.Parse(license.AdditionalAttributes.TryGet(nameof(WithProductVersion)));
        }
        
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicensee(this License license)
        {
            // Reads the raw string under the literal key "WithAllowedMachines", with no
            // deserialization.
            return license.AdditionalAttributes.TryGet("WithAllowedMachines");
        }

        /// <summary>
        /// Uses the same key as GetBuilderExpirationDate, so a date can be read both before and
        /// after the license is built; WithExpirationDate stores it in the round-trip "O" format.
        /// </summary>
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license) => license.AdditionalAttributes.DeserializeOrThrow<DateTimeOffset>(nameof(WithExpirationDate));

        /// <summary>
        /// Reads the literal key "WithInitialReleaseDate" as a DateTimeOffset.
        /// </summary>
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license) => license.AdditionalAttributes.DeserializeOrThrow<DateTimeOffset>("WithInitialReleaseDate");

        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder) => builder.AdditionalAttributes.DeserializeOrThrow<DateTimeOffset>(nameof(WithExpirationDate));

        /// <summary>
        /// The license and builder forms both read the "WithLicenseType" key that WithLicenseType
        /// writes.
        /// </summary>
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license) => license.AdditionalAttributes.DeserializeOrThrow<EyeLicenseType>(nameof(WithLicenseType));
        
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder) => builder.AdditionalAttributes.DeserializeOrThrow<EyeLicenseType>(nameof(WithLicenseType));
        
        /// <summary>
        /// Reads the literal key "WithAssemblyKeyByName" as a name-to-key dictionary.
        /// </summary>
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) => license.AdditionalAttributes.DeserializeOrThrow<Dictionary<string, string>>("WithAssemblyKeyByName");
        
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license) => license.AdditionalAttributes.DeserializeOrThrow<int>(nameof(WithQuantity));
        
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license) => license.AdditionalAttributes.DeserializeOrThrow<int>(nameof(WithMaxUsers));
        
        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license) => license.AdditionalAttributes.DeserializeOrThrow<string>(nameof(WithProductName));

        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductName(this ILicenseBuilder builder) => builder.AdditionalAttributes.DeserializeOrThrow<string>(nameof(WithProductName));

        [MustUseReturnValue]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductName(this ILicenseBuilder builder, [NotNull] string value)
        {
            // Stored under "WithProductName", the key that GetProductName and
            // GetBuilderProductName read.
            return builder.With(nameof(WithProductName), value);
        }

        /// <summary>
        /// Reads any attribute by a key the caller chooses, as a string.
        /// </summary>
        public static string GetAdditionalAttribute(this License license, string key)
        {
            return license.AdditionalAttributes.DeserializeOrThrow<string>(key);
        }

        public static string GetBuilderAdditionalAttribute(this ILicenseBuilder builder, string key)
        {
            return builder.AdditionalAttributes.DeserializeOrThrow<string>(key);
        }

        [MustUseReturnValue]
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, [NotNull] EyeLicenseType value)
        {
            return builder.With(nameof(WithLicenseType), value);
        }

        [MustUseReturnValue]
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
        {
            // Stored under "WithQuantity", which GetQuantity reads as an int.
            return builder.With(nameof(WithQuantity), value);
        }
        
        [MustUseReturnValue]
        public static ILicenseBuilder WithMaxMachines(this ILicenseBuilder builder, int value)
        {
            return builder.With(nameof(WithMaxMachines), value);
        }

        [MustUseReturnValue]
        public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int value)
        {
            // Stored under "WithMaxUsers", which GetMaxUsers reads as an int.
            return builder.With(nameof(WithMaxUsers), value);
        }

        [MustUseReturnValue]
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value)
        {
            // Stored as text so that GetProductVersion can parse it back with Version.Parse.
            return builder.With(nameof(WithProductVersion), value.ToString());
        }

        [MustUseReturnValue]
        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version value)
        {
            return builder.With(nameof(WithMinimumVersion), value.ToString());
        }

        [MustUseReturnValue]
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset value)
        {
            // The "O" format keeps the offset and full tick precision, so the value read back
            // equals the value stored.
            return builder.With(nameof(WithExpirationDate), value.ToString("O"));
        }
    }
}
