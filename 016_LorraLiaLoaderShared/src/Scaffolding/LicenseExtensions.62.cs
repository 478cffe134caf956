/*
 * Helpers over Standard.Licensing that store and read two custom license attributes, a version and
 * a license type kept under "HardwareLock". They also add a validation step that compares the
 * licensed version with the running client. The builder methods wrap one name/value pair in a
 * dictionary for WithAdditionalAttributes or WithProductFeatures. The getters read
 * AdditionalAttributes back, so WithVersion and WithLicenseType pair with GetVersionAttribute and
 * GetLicenseType.
 */
using LorraLia.Loader.Shared.Api;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// These are the attribute names the builders write and the getters read. Renaming them
        /// leaves attributes in licenses already issued under the old names unread by these
        /// getters.
        /// </summary>
        public static readonly string VersionAttributeKey = "Version";
        public static readonly string LicenseTypeAttributeKey = "HardwareLock";

        public static IValidationChain AssertVersionMatches(this IStartValidationChain This, License license)
        {
            // Read once when the chain is built; the lambda below captures this value.
            var expectedVersion = license.GetVersionAttribute();
            
            // Passes when the client version text is null or empty, when the license has no
            // Version attribute, or when the two strings match by ordinal, case-sensitive
            // comparison. For example, "1.2.0" against "1.2" fails.
            return This.AssertThat(x => string.IsNullOrEmpty(IShareApi.ClientVersionText) || string.IsNullOrEmpty(expectedVersion) || string.Equals(expectedVersion, IShareApi.ClientVersionText),
                new GeneralValidationFailure
                {
                    Message = $"License is locked for hardware {expectedVersion}, current hardware id: {IShareApi.ClientVersionText}",
                    HowToResolve = "Install LorraLia on another HW or obtain different license"
                });
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CanBeNull]
        public static string GetVersionAttribute([NotNull] this License license)
        {
            // Null when the license has no additional attributes at all.
            return license.AdditionalAttributes?.Get(VersionAttributeKey);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType([NotNull] this License license)
        {
            // Parsing ignores case, and a missing or unparsable value gives EyeLicenseType.None.
            // Enum.TryParse also accepts numeric text, even for undefined values.
            return Enum.TryParse<EyeLicenseType>(license.GetAttribute(LicenseTypeAttributeKey), true, out var licenseType) 
                ? licenseType
                : EyeLicenseType.None;
        }
        
        [CanBeNull]
        public static string GetAttribute([NotNull] this License license, string featureName)
        {
            return license.AdditionalAttributes?.Get(featureName);
        }

        public static ILicenseBuilder WithLicenseType([NotNull] this ILicenseBuilder This, EyeLicenseType licenseType)
        {
            // Stored as the enum name via ToString, which GetLicenseType parses back.
            return This.WithAdditionalAttribute(LicenseTypeAttributeKey, licenseType.ToString());
        }
        
        public static ILicenseBuilder WithVersion([NotNull] this ILicenseBuilder This, [NotNull] Version version)
        {
            // The stored text is the ToNormalizedVersion result rather than version.ToString().
            // AssertVersionMatches compares that text verbatim.
            return This.WithAdditionalAttribute(VersionAttributeKey, version.ToNormalizedVersion().ToString());
        }
        
        public static ILicenseBuilder WithAdditionalAttribute([NotNull] this ILicenseBuilder This, [NotNull] string featureName, [NotNull] string featureValue)
        {
            return This.WithAdditionalAttributes(new Dictionary<string, string>
            {
                {featureName, featureValue}
            });
        }

        public static ILicenseBuilder WithProductFeature([NotNull] this ILicenseBuilder This, [NotNull] string featureName, [NotNull] string featureValue)
        {
            // Product features are kept apart from additional attributes, so GetAttribute does not
            // see values written here.
            return This.WithProductFeatures(new Dictionary<string, string>
            {
                {featureName, featureValue}
            });
        }
    }
}
