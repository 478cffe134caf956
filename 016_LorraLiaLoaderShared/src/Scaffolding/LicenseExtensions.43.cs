/*
 * Extends License and ILicenseBuilder. The builder methods store product data as string attributes
 * under eight fixed keys, and the License getters read them back and parse them with fallbacks.
 * Two validation helpers add activation-key, expiry and start-date assertions to a validation
 * chain. Each method's key, not its name, decides which attribute it touches, so match getters to
 * setters by key.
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
        /// <summary>
        /// These are the attribute key strings; changing one stops the getters from finding values
        /// written under the old key.
        /// </summary>
        public static readonly string ValidationKeyOne = "version";
        public static readonly string ValidationKeyTwo = "app_hwid";
        public static readonly string ValidationKeyThree = "app_maxrun";
        public static readonly string ValidationKeyFour = "app_builds";
        public static readonly string ValidationKeyFive = "app_offline";
        public static readonly string ValidationKeySix = "app_update";
        public static readonly string ValidationKeySeven = "app_script";
        public static readonly string ValidationKeyEight = "app_dev";

        public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain validationChain, License license, string activationKey)
        {
            // Checks the activation key first by ordinal string equality, then continues with
            // ValidateLicense's two date assertions in the same chain.
            return validationChain.AssertThat(x => license.GetActivationKey() == activationKey, new LicenseKeyValidationFailure())
                                  .And().ValidateLicense(license);
        }
        
        public static IValidationChain ValidateLicense(this IStartValidationChain validationChain, License license)
        {
            // The window is inclusive at both ends, so a Now exactly equal to ValidFrom or
            // ValidUntil passes both assertions.
            return validationChain.AssertThat(x => license.ValidUntil >= x.Now, new LicenseExpiredValidationFailure())
                .And().AssertThat(x => license.ValidFrom <= x.Now, new LicenseNotYetInEffectValidationFailure());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            var metaString = license.AdditionalAttributes.Get(ValidationKeyOne);
            // Version.TryParse needs two to four numeric parts, so a missing attribute or a value
            // like "3" gives 0.0.0.0.
            return Version.TryParse(metaString, out var version) ? version : new Version(0, 0, 0, 0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            // Reads the app_hwid attribute.
            return license.AdditionalAttributes.Get(ValidationKeyTwo);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            return license.ValidUntil;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            return license.ValidFrom;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this ILicenseBuilder licenseBuilder)
        {
            return licenseBuilder.ExpirationDate;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var licenseTypeString = license.AdditionalAttributes.Get(ValidationKeyFour);
            // Enum.TryParse is case-sensitive here and also accepts numeric text, so "5" parses
            // even without a matching member. Anything else falls back to EyeLicenseType.Default.
            return Enum.TryParse<EyeLicenseType>(licenseTypeString, out var licenseType) ? licenseType : EyeLicenseType.Default;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this ILicenseBuilder license)
        {
            var licenseTypeString = license.AdditionalAttributes.Get(ValidationKeyFour);
            return Enum.TryParse<EyeLicenseType>(licenseTypeString, out var licenseType) ? licenseType : EyeLicenseType.Default;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static System.Collections.Generic.IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return license.AdditionalAttributes;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            // Reads app_maxrun as an int with 0 as the fallback value; WithQuantity writes this
            // same key.
            return license.AdditionalAttributes.GetInt32(ValidationKeyThree, 0);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxInstances(this License license)
        {
            // Uses the app_offline key, the same one that WithMaxInstances writes.
            return license.AdditionalAttributes.GetInt32(ValidationKeyFive, 0);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            // Reads app_script, the key that WithProductName writes.
            return license.AdditionalAttributes.Get(ValidationKeySeven);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this ILicenseBuilder licenseBuilder)
        {
            return licenseBuilder.AdditionalAttributes.Get(ValidationKeySeven);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductName(this ILicenseBuilder licenseBuilder, string productName)
        {
            licenseBuilder.AdditionalAttributes.Add(ValidationKeySeven, productName);
            return licenseBuilder;
        }
        
        public static string GetAdditionalAttribute(this License license, string key)
        {
            // Returns whatever the attribute collection holds for any key, including keys that no
            // With method here writes.
            return license.AdditionalAttributes.Get(key);
        }

        public static string GetAdditionalAttribute(this ILicenseBuilder licenseBuilder, string key)
        {
            return licenseBuilder.AdditionalAttributes.Get(key);
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder licenseBuilder, EyeLicenseType licenseType)
        {
            // Writes the enum member's name, for example Default, which GetLicenseType parses back
            // to the same member.
            licenseBuilder.AdditionalAttributes.Add(ValidationKeyFour, licenseType.ToString());
            return licenseBuilder;
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder licenseBuilder, Version applicationVersion)
        {
            licenseBuilder.AdditionalAttributes.Add(ValidationKeyOne, applicationVersion.ToString());
            return licenseBuilder;
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder licenseBuilder, int count)
        {
            // Stores the count as decimal text, which GetQuantity reads back as an int.
            licenseBuilder.AdditionalAttributes.Add(ValidationKeyThree, count.ToString());
            return licenseBuilder;
        }
        
        public static ILicenseBuilder WithMaxInstances(this ILicenseBuilder licenseBuilder, int count)
        {
            licenseBuilder.AdditionalAttributes.Add(ValidationKeyFive, count.ToString());
            return licenseBuilder;
        }
        
        public static ILicenseBuilder WithUserLimit(this ILicenseBuilder licenseBuilder, int count)
        {
            // Stored under app_dev, which can be read back through GetAdditionalAttribute with
            // ValidationKeyEight.
            licenseBuilder.AdditionalAttributes.Add(ValidationKeyEight, count.ToString());
            return licenseBuilder;
        }
        
        public static ILicenseBuilder WithProductVersion2(this ILicenseBuilder licenseBuilder, System.Version version)
        {
            // Stores the version under app_update, not under the version key that
            // WithProductVersion and GetProductVersion use.
            licenseBuilder.AdditionalAttributes.Add(ValidationKeySix, version.ToString());
            return licenseBuilder;
        }
        
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder licenseBuilder, DateTimeOffset dateTimeOffset)
        {
            // DateTimeOffset.DateTime keeps the clock time and drops the offset, so 10:00 at
            // +02:00 is stored as 10:00. The builder's GetExpirationDate then returns that value
            // wrapped with the local offset.
            licenseBuilder.ExpirationDate = dateTimeOffset.DateTime;
            return licenseBuilder;
        }
    }
}
