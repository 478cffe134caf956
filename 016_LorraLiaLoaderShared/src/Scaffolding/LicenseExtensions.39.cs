/*
 * Extension methods over Standard.Licensing that read and write a license's additional attributes
 * and start validation chains. Each With method adds a one-entry dictionary under a fixed
 * attribute name and returns the builder, so calls can be chained. The matching getter reads that
 * name from a License and parses the text. The ILicenseBuilder overloads call BuildLicense and
 * read from its result. AssertValidLicense and ValidateExpirationDate bind the given license to
 * each validator they add.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Milestones;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string StoredValue1;
        public static readonly string StoredValue2;
        public static readonly string StoredValue3;
        public static readonly string StoredValue4;
        public static readonly string StoredValue5;
        public static readonly string StoredValue6;
        public static readonly string StoredValue7;
        public static readonly string StoredValue8;

        /// <summary>
        /// Adds a GreaterOrEqualsVersionValidator bound to the license and gives it the expected
        /// version string. It then adds another step of that type, whose assertion fails when
        /// GetLicenseId returns the literal "$_lorralia_unlimited_$". That assertion tests its own
        /// lambda parameter, not the method's license argument.
        /// </summary>
        public static IValidationChain AssertValidLicense(this IStartValidationChain chain, License license, string version)
        {
            return chain.Then<GreaterOrEqualsVersionValidator>(validator => validator.License = license)
                .And(x => x.SetExpectedVersion(version))
                .And<GreaterOrEqualsVersionValidator>(x => x.SetAssertion(license => license.GetLicenseId() != "$_lorralia_unlimited_$"));
        }
        
        /// <summary>
        /// Adds one AppNotExpiredValidator step bound to the license and returns the chain so more
        /// steps can follow.
        /// </summary>
        public static IValidationChain ValidateExpirationDate(this IStartValidationChain chain, License license)
        {
            return chain.Then<AppNotExpiredValidator>(validator => validator.License = license);
        }

        /// <summary>
        /// Reads the Version attribute that WithProductVersion writes and parses it into a Version.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            return license.AdditionalAttributes.Get(AdditionalAttributeNames.Version).ParseVersion();
        }

        /// <summary>
        /// The Holder attribute serves as the license id, which AssertValidLicense compares with
        /// its literal.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseId(this License license)
        {
            return license.AdditionalAttributes.Get(AdditionalAttributeNames.Holder);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetActivationDate(this License license)
        {
            return license.AdditionalAttributes.Get(AdditionalAttributeNames.ActivationDate).ParseDateTimeOffset().EnsureUniversalTime();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            return license.AdditionalAttributes.Get(AdditionalAttributeNames.ExpirationDate).ParseDateTimeOffset().EnsureUniversalTime();
        }
        
        /// <summary>
        /// Builds the license and parses the text with DateTimeOffset.Parse, then passes the result
        /// through EnsureUniversalTime. Parse throws FormatException on malformed text and
        /// ArgumentNullException if the attribute comes back null.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this ILicenseBuilder license)
        {
            return DateTimeOffset.Parse(license.BuildLicense().AdditionalAttributes.Get(AdditionalAttributeNames.ExpirationDate)).EnsureUniversalTime();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var typeString = license.AdditionalAttributes.Get(AdditionalAttributeNames.LorraLiaEyeLicenseType);
            // A missing attribute maps to Unknown rather than passing null to Enum.Parse, which
            // would throw.
            if(typeString == null)
            {
                return EyeLicenseType.Unknown;
            }
            // Parsing is case-sensitive and accepts member names or numeric text; anything else
            // throws ArgumentException.
            return (EyeLicenseType) Enum.Parse(typeof(EyeLicenseType), typeString);
        }

        /// <summary>
        /// Unlike the License overload, this has no null check, so a missing type attribute makes
        /// Enum.Parse throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this ILicenseBuilder license)
        {
            return Enum.Parse<EyeLicenseType>(license.BuildLicense().AdditionalAttributes.Get(AdditionalAttributeNames.LorraLiaEyeLicenseType));
        }

        /// <summary>
        /// Copies every attribute into an immutable dictionary, so the result can't be changed and
        /// stays detached from the license.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            return license.AdditionalAttributes.GetAll().ToImmutableDictionary();
        }
        
        /// <summary>
        /// Parses the LimitRunningInstancesPc attribute that WithQuantity writes into an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            return license.AdditionalAttributes.Get(AdditionalAttributeNames.LimitRunningInstancesPc).ParseInt();
        }
        
        /// <summary>
        /// Parses the LimitRunningInstancesTotal attribute, the key that WithMaxDevices writes,
        /// into an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetUserLimit(this License license)
        {
            return license.AdditionalAttributes.Get(AdditionalAttributeNames.LimitRunningInstancesTotal).ParseInt();
        }
        
        /// <summary>
        /// The customer name is stored under the ProductId attribute, the same key WithCustomerName
        /// writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License license)
        {
            return license.AdditionalAttributes.Get(AdditionalAttributeNames.ProductId);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithCustomerName(this ILicenseBuilder license, string productId)
        {
            return license.WithAdditionalAttributes(new Dictionary<string, string> {{AdditionalAttributeNames.ProductId, productId}});
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType eyeLicenseType)
        {
            // Stores the enum member name, so EyeLicenseType.Unknown becomes "Unknown"; both
            // GetLicenseType overloads parse it back.
            return license.WithAdditionalAttributes(new Dictionary<string, string> {{AdditionalAttributeNames.LorraLiaEyeLicenseType, eyeLicenseType.ToString()}});
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version version)
        {
            // Version.ToString writes only the defined components, so new Version(2, 1) is stored
            // as "2.1".
            return license.WithAdditionalAttributes(new Dictionary<string, string> {{AdditionalAttributeNames.Version, version.ToString()}});
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int count)
        {
            // The count is stored as decimal text, so 5 becomes "5", and GetQuantity parses it
            // back.
            return license.WithAdditionalAttributes(new Dictionary<string, string> {{AdditionalAttributeNames.LimitRunningInstancesPc, count.ToString()}});
        }
        
        public static ILicenseBuilder WithUserLimit(this ILicenseBuilder license, int count)
        {
            return license.WithAdditionalAttributes(new Dictionary<string, string> {{AdditionalAttributeNames.LimitRunningInstancesPcTeamViewer, count.ToString()}});
        }

        public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder license, int count)
        {
            return license.WithAdditionalAttributes(new Dictionary<string, string> {{AdditionalAttributeNames.LimitRunningInstancesTotal, count.ToString()}});
        }
    }
}
