/*
 * Reads and writes custom data on Standard.Licensing licenses and builds validation chains for
 * them. Typed getters pull strings from a license's AdditionalAttributes or ProductFeatures and
 * convert them to dates, numbers, an enum or a dictionary. The With builder methods write through
 * WithAttribute (additional attributes) or WithCustomAttribute (product features). A getter and
 * its builder round-trip only when both use the same key in the same collection.
 */
using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Api;
using Newtonsoft.Json;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// Key for the expiration timestamp: WithExpiration writes it and GetExpirationDate reads
        /// it.
        /// </summary>
        public static readonly string LicenseAttributeKeyOne;
        public static readonly string LicenseAttributeKeyTwo;
        
        /// <summary>
        /// Keys Four to Seven name the issue date, the quantity, a JSON map of extra attributes and
        /// the license type, which the getters below read. WithQuantity and WithLicenseType also
        /// write Five and Seven.
        /// </summary>
        public static readonly string LicenseAttributeKeyThree;
        public static readonly string LicenseAttributeKeyFour;
        public static readonly string LicenseAttributeKeyFive;
        public static readonly string LicenseAttributeKeySix;
        public static readonly string LicenseAttributeKeySeven;

        public static IValidationChain ValidateLicenseWithMessage(this IStartValidationChain chain, License license, string publicKey)
        {
            // When attaches a condition to the expiration validator just before it. Expiry is
            // therefore checked only for Subscription licenses, and any other type passes this
            // chain.
            return chain
                .ExpirationDate()
                .When(_ => license.GetLicenseType() == EyeLicenseType.Subscription);
        }
        
        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            return chain.ExpirationDate();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string GetProductCode(this License license)
        {
            return license.Id.ToString();
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string GetLicensee(this License license)
        {
            // Produces Name<Email> with no space; for example, Name X and Email y give X<y>.
            return license.Customer.Name + "<" + license.Customer.Email + ">";
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            // The stored text comes from WithExpiration's round-trip "O" format, which keeps the
            // offset, so Parse restores the same instant.
            return DateTimeOffset.Parse(license.AdditionalAttributes.Get(LicenseAttributeKeyOne));
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license)
        {
            return DateTimeOffset.Parse(license.AdditionalAttributes.Get(LicenseAttributeKeyFour));
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            return license.AdditionalAttributes.Get(LicenseAttributeKeySeven).Parse<EyeLicenseType>();
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(license.AdditionalAttributes.Get(LicenseAttributeKeySix));
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            return license.AdditionalAttributes.Get(LicenseAttributeKeyFive).ParseInt();
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetMaxDevices(this License license)
        {
            // Reads the product feature named "id", the name WithMaxDevices writes under; the two
            // must keep matching.
            return license.ProductFeatures.Get("id").ParseInt();
        }
        
        public static string GetAdditionalAttribute(this License license, string name)
        {
            return license.AdditionalAttributes.Get(name);
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType type)
        {
            return builder.WithAttribute(LicenseAttributeKeySeven, type.ToString());
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int maxCount)
        {
            return builder.WithAttribute(LicenseAttributeKeyFive, maxCount.ToString());
        }

        public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder builder, int id)
        {
            // nameof(id) evaluates to "id". Renaming this parameter would change the stored key,
            // and GetMaxDevices would no longer find it.
            return builder.WithCustomAttribute(nameof(id), id.ToString());
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
        {
            // Stored as a product feature named "version" through nameof, so renaming the
            // parameter changes the key.
            return builder.WithCustomAttribute(nameof(version), version.ToString());
        }

        public static ILicenseBuilder WithAttribute(this ILicenseBuilder builder, string name, string value)
        {
            // Wraps one name/value pair in a new dictionary so that a single attribute can be
            // passed to the builder's dictionary-based WithAdditionalAttributes.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { name, value } });
        }
        
        public static ILicenseBuilder WithCustomAttribute(this ILicenseBuilder builder, string name, string value)
        {
            // Values written here land in ProductFeatures, so GetAdditionalAttribute, which reads
            // AdditionalAttributes, will not see them.
            return builder.WithProductFeatures(new Dictionary<string, string> { { name, value } });
        }
        
        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset createdAt)
        {
            return builder.WithAttribute(LicenseAttributeKeyOne, createdAt.ToString("O"));
        }

    }
}
