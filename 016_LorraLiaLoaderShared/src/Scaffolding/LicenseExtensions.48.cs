/*
 * Reads and writes custom attributes on Standard.Licensing licenses and adds validation steps for
 * them. Seven string keys name the attributes: builder extensions store values under those keys,
 * getters read them back, and GetFeatures flattens a license into a case-insensitive dictionary.
 * ValidateLicense accepts a license only if some attribute key has the "LorraLia." prefix, which
 * every lookup key carries, so a license built with any key-based builder method passes it.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Google.Protobuf;
using log4net;
using TordaLor;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        public static readonly string LookupKeyOne = "LorraLia.Loader.NativeLicenseType";
        public static readonly string LookupKeyTwo = "LorraLia.Loader.NativeLicenseModel";
        public static readonly string LookupKeyThree = "LorraLia.Loader.NativeLicenseIssueDate";
        public static readonly string LookupKeyFour = "LorraLia.Loader.NativeLicenseExpirationDate";
        public static readonly string LookupKeyFive = "LorraLia.Loader.NativeLicenseMaxClientsCount";
        public static readonly string LookupKeySix = "LorraLia.Loader.NativeLicenseMaxConfigSize";
        public static readonly string LookupKeySeven = "LorraLia.Loader.NativeLicenseMinClientVersion";

        /// <summary>
        /// Adds a step that passes only when the validated license's Signature equals
        /// trialLicense's Signature; on a mismatch the chain reports customError as the failure
        /// message.
        /// </summary>
        public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain chain, License trialLicense, string customError)
        {
            return chain.AssertThat(license => license.Signature == trialLicense.Signature, new GeneralValidationFailure { Message = customError });
        }
        
        /// <summary>
        /// The prefix scan runs immediately, on the license argument, not when the chain is
        /// evaluated, so the chain receives a constant true or false. StartsWith without a
        /// comparison argument uses the current culture.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            foreach (var key in license.AdditionalAttributes.GetAll().Keys)
            {
                if (key.StartsWith("LorraLia."))
                {
                    return chain.AssertThat(_ => true, new GeneralValidationFailure { Message = string.Empty });
                }
            }
            return chain.AssertThat(_ => false, new GeneralValidationFailure { Message = $"License should have native Eye license keys set" });
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseKey(this License license)
        {
            // Returns the raw text stored under LookupKeyOne, the same attribute that
            // GetLicenseType parses into an enum.
            return license.AdditionalAttributes.Get(LookupKeyOne);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this License license)
        {
            // Returns the LookupKeyTwo text, which WithFeature writes as "type,identities", e.g.
            // "Reports,alpha".
            return license.AdditionalAttributes.Get(LookupKeyTwo);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            // Passes the LookupKeyThree text to With together with DateTimeOffset.Parse.
            // WithExpiration writes this attribute with the same value it writes to LookupKeyFour.
            return license.AdditionalAttributes.Get(LookupKeyThree).With(DateTimeOffset.Parse);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            return license.AdditionalAttributes.Get(LookupKeyFour).With(DateTimeOffset.Parse);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // WithLicenseType stores type.ToString(), so EyeLicenseType.Trial is written as
            // "Trial", and Enum.Parse, case-sensitive in this overload, maps it back.
            return license.AdditionalAttributes.Get(LookupKeyOne).With(x => (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), x));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetFeatures(this License license)
        {
            // OrdinalIgnoreCase lets lookups such as result["type"] find the "Type" entry.
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            var licenseType = license.GetLicenseType();
            result["Type"] = licenseType.ToString();
            result["IsExpired"] = license.IsExpired().ToString();
            // The trial and expiry dates are filled only for the matching license type, and any
            // other type gets DateTimeOffset.MinValue. For example, a Commercial license reports
            // TrialActivatedAt and TrialExpiredAt as MinValue and ExpiredAt as its Expiration.
            result["TrialActivatedAt"] = (licenseType == EyeLicenseType.Trial ? license.GetCreationDate() : DateTimeOffset.MinValue).ToString();
            result["TrialExpiredAt"] = (licenseType == EyeLicenseType.Trial ? license.Expiration : DateTimeOffset.MinValue).ToString();
            result["ExpiredAt"] = (licenseType == EyeLicenseType.Commercial ? license.Expiration : DateTimeOffset.MinValue).ToString();
            
            // These three copy raw attribute text; EyeLicenseMaxClientVersion holds the
            // LookupKeySeven value that WithVersion and WithMinimumVersion write.
            result["EyeLicenseMaxClients"] = license.AdditionalAttributes.Get(LookupKeyFive);
            result["EyeLicenseMaxClientVersion"] = license.AdditionalAttributes.Get(LookupKeySeven);
            result["EyeLicenseMaxConfigSize"] = license.AdditionalAttributes.Get(LookupKeySix);

            // Because every attribute is copied afterwards, an attribute whose key matches a fixed
            // entry, ignoring case, overwrites it, and the raw LookupKey entries appear alongside
            // the friendly names.
            foreach (var pair in license.AdditionalAttributes.GetAll())
            {
                var key = pair.Key;
                var value = pair.Value;
                
                result[key] = value;
            }

            return result;
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType type)
        {
            // Each builder extension wraps one key/value pair in a new dictionary and hands it to
            // WithAdditionalAttributes.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeyOne, type.ToString() } });
        }
        
        public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version version)
        {
            // Writes the same LookupKeySeven attribute as WithMinimumVersion.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeySeven, version.ToString() } });
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int maxClients)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeyFive, maxClients.ToString() } });
        }
        
        public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int totalConfigSize)
        {
            // Stores totalConfigSize under LookupKeySix, which GetFeatures reports as
            // EyeLicenseMaxConfigSize.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeySix, totalConfigSize.ToString() } });
        }
        
        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeySeven, version.ToString() } });
        }
        
        public static ILicenseBuilder WithFeature(this ILicenseBuilder builder, string type, string identities)
        {
            // Writes the pair twice: as the LookupKeyTwo attribute, joined with a comma, and as a
            // product feature keyed by type. For example, type "Reports" with identities "alpha"
            // stores "Reports,alpha".
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeyTwo, $"{type},{identities}" } })
                .WithProductFeatures(new Dictionary<string, string> { { type, identities } });
        }
        
        public static ILicenseBuilder WithAdditionalData(this ILicenseBuilder builder, string identity, string features)
        {
            // identity becomes an attribute key exactly as given, so GetFeatures returns it; it
            // counts for ValidateLicense only if it starts with "LorraLia.".
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { identity, features } })
                .WithProductFeatures(new Dictionary<string, string> { { identity, features } });
        }
        
        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset value)
        {
            // LookupKeyThree and LookupKeyFour both receive the same value, formatted by ToString
            // in the current culture. The license's own Expiration, which GetFeatures reports, is
            // not set here.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeyThree, value.ToString() } })
                .WithAdditionalAttributes(new Dictionary<string, string> { { LookupKeyFour, value.ToString() } });
        }
    }
}
