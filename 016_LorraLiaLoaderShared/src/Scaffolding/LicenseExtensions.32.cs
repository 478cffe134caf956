/*
 * Stores license settings as string attributes on a Standard.Licensing license builder and reads
 * them back from the issued license, parsing each value to its type. Builder methods write under
 * the Option* key constants and return the same builder for chaining. Getters index the dictionary
 * returned by AdditionalAttributes.Get(), so a getter works only when its key was written. Two
 * validation helpers extend the library's chain, and one of them also ties the license to a
 * hardware id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using TordaLor;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string LicenseFieldOne = "OptionLoaderMinimumVersion";
        public static readonly string LicenseFieldTwo = "OptionClientHwid";
        public static readonly string LicenseFieldThree = "OptionUserName";
        public static readonly string LicenseFieldFour = "OptionLicenseType";
        public static readonly string LicenseFieldFive = "OptionMinimumChunkSize";
        public static readonly string LicenseFieldSix = "OptionChunkSize";
        public static readonly string LicenseFieldSeven = "OptionFingerprint";
        public static readonly string LicenseFieldEight = "OptionProductVersion";

        public static IValidationChain ValidateWithContext(this IStartValidationChain chain, License license, string hwid)
        {
            // Runs the base validity assertion first, then compares the stored OptionClientHwid
            // attribute with the given hwid. The comparison ignores case under the current
            // culture, so "abc" matches "ABC", and string.Equals treats two nulls as equal.
            return chain
                .AssertValid(license)
                .Assert(x => string.Equals(x.AdditionalAttributes.Get()[LicenseFieldTwo], hwid, StringComparison.CurrentCultureIgnoreCase), license);
        }
        
        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            return chain.AssertValid(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetLicenseVersion(this License license)
        {
            // Parses the OptionLoaderMinimumVersion text; for example, "1.2.3" gives major 1,
            // minor 2 and build 3. Malformed text makes Version.Parse throw.
            return Version.Parse(license.AdditionalAttributes.Get()[LicenseFieldOne]);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            return license.AdditionalAttributes.Get()[LicenseFieldSeven];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license)
        {
            // The signing-date attribute holds whole seconds since the Unix epoch, and the result
            // always has offset zero.
            return DateTimeOffset.FromUnixTimeSeconds(long.Parse(license.AdditionalAttributes.Get()[License.OptionSigningDate]));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder)
        {
            return DateTimeOffset.FromUnixTimeSeconds(long.Parse(builder.AdditionalAttributes.Get()[License.OptionExpirationDate]));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // The stored text is the enum member name written by WithLicenseType. Enum.Parse also
            // accepts a numeric string and throws on anything else.
            return Enum.Parse<EyeLicenseType>(license.AdditionalAttributes.Get()[LicenseFieldFour]);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder)
        {
            return Enum.Parse<EyeLicenseType>(builder.AdditionalAttributes.Get()[LicenseFieldFour]);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return license.AdditionalAttributes.Get();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantityLimit(this License license)
        {
            // Reads OptionMinimumChunkSize, while GetMaxDevices below reads OptionChunkSize. Both
            // use int.Parse, which throws on non-numeric or out-of-range text.
            return int.Parse(license.AdditionalAttributes.Get()[LicenseFieldFive]);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxDevices(this License license)
        {
            return int.Parse(license.AdditionalAttributes.Get()[LicenseFieldSix]);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this License license)
        {
            return license.AdditionalAttributes.Get()[LicenseFieldThree];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductId(this ILicenseBuilder builder)
        {
            // Reads the OptionClientHwid key, the same key that WithProductId writes and
            // ValidateWithContext compares.
            return builder.AdditionalAttributes.Get()[LicenseFieldTwo];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductId(this ILicenseBuilder builder, string value)
        {
            builder.AdditionalAttributes.Set(LicenseFieldTwo, value);
            return builder;
        }

        public static string GetAttribute(this License license, string value)
        {
            return license.AdditionalAttributes.Get()[LicenseFieldTwo];
        }
        
        public static string GetBuilderAttribute(this ILicenseBuilder builder, string value)
        {
            return builder.AdditionalAttributes.Get()[LicenseFieldThree];
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value)
        {
            // Stores the enum member's name as text, which GetLicenseType and
            // GetBuilderLicenseType parse back into the enum.
            builder.AdditionalAttributes.Set(LicenseFieldFour, value.ToString());
            return builder;
        }

        public static ILicenseBuilder WithLicenseVersion(this ILicenseBuilder builder, Version value)
        {
            // Written under OptionLoaderMinimumVersion, the key that GetLicenseVersion parses.
            builder.AdditionalAttributes.Set(LicenseFieldOne, value.ToString());
            return builder;
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
        {
            // int.ToString and int.Parse both use the current culture, so the stored text reads
            // back correctly under the same culture.
            builder.AdditionalAttributes.Set(LicenseFieldFive, value.ToString());
            return builder;
        }
        
        public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder builder, int value)
        {
            builder.AdditionalAttributes.Set(LicenseFieldSix, value.ToString());
            return builder;
        }
        
        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version value)
        {
            // Written under OptionProductVersion, a key separate from the
            // OptionLoaderMinimumVersion key that WithLicenseVersion uses.
            builder.AdditionalAttributes.Set(LicenseFieldEight, value.ToString());
            return builder;
        }

        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset value)
        {
            // Converts the value to whole Unix seconds, so sub-second parts and the original
            // offset are dropped. A value at +02:00 reads back through GetBuilderExpirationDate as
            // the same instant at offset zero.
            builder.AdditionalAttributes.Set(License.OptionExpirationDate, value.ToUnixTimeSeconds().ToString());
            return builder;
        }
    }
}
