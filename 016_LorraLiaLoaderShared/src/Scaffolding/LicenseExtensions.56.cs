using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using TordaLor.Extensions;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// These keys name license attributes on both the writing and the reading side. Renaming
        /// one stops existing licenses from yielding that value.
        /// </summary>
        public static readonly string ServerVersionKey = "ServerVersion";
        public static readonly string LicenseTypeKey = "EyeLicenseType";
        public static readonly string TokenKey = "Token";
        public static readonly string ExpiresKey = "Expires";
        public static readonly string ExpireDateKey = "ExpireDate";
        public static readonly string MaxMachinesKey = "MaxMachines";
        public static readonly string MaxSessionsKey = "MaxSessions";
        
        /// <summary>
        /// The signature is checked first, so later checks only run against a license whose
        /// contents were signed. The expected value is passed through to AssertNotTampered.
        /// </summary>
        public static IValidationChain AssertLicenseValid(this IStartValidationChain chain, License license, string expected)
        {
            return chain.AssertSignatureValid(license).AssertNotRevoked(license).AssertNotExpired(license).AssertNotTampered(license, expected);
        }
        
        /// <summary>
        /// Runs the same chain as AssertLicenseValid, except that the last step is the weak tamper
        /// check, which takes no expected value.
        /// </summary>
        public static IValidationChain AssertLicenseValidWeak(this IStartValidationChain chain, License license)
        {
            return chain.AssertSignatureValid(license).AssertNotRevoked(license).AssertNotExpired(license).AssertNotTamperedWeak(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetServerVersion(this License license)
        {
            return license.GetExtendedProperty(ServerVersionKey);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetToken(this License license)
        {
            return license.GetExtendedProperty(TokenKey);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpires(this License license)
        {
            // A missing or empty attribute means the license never expires, so this returns
            // DateTimeOffset.MaxValue. Any value present must be in the round-trip "O" format, or
            // ParseExact throws.
            var value = license.GetExtendedProperty(ExpiresKey);
            if (string.IsNullOrEmpty(value))
            {
                return DateTimeOffset.MaxValue;
            }

            return DateTimeOffset.ParseExact(value, "O", null);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpireDate(this License license)
        {
            // Follows the same rules as GetExpires, but reads the ExpireDate attribute.
            var value = license.GetExtendedProperty(ExpireDateKey);
            if (string.IsNullOrEmpty(value))
            {
                return DateTimeOffset.MaxValue;
            }

            return DateTimeOffset.ParseExact(value, "O", null);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var eyeAuraLicenseType = license.GetExtendedProperty(LicenseTypeKey);
            // A missing attribute, an unknown name or an unparsable value all fall back to
            // PublicTrial. Renaming an EyeLicenseType member therefore downgrades licenses that
            // were written with the old name.
            if (Enum.TryParse(eyeAuraLicenseType, out EyeLicenseType outcome))
            {
                return outcome;
            }
            
            return EyeLicenseType.PublicTrial;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            var result = new Dictionary<string, string>();
            // Copies the attributes into a fresh dictionary. If a key repeats, the last value
            // wins.
            license.AdditionalAttributes.GetAll().ForEach(x => result[x.Key] = x.Value);
            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxMachines(this License license)
        {
            var property = license.GetExtendedProperty(MaxMachinesKey);
            // A blank attribute means no limit (int.MaxValue). int.MaxValue is also passed to
            // Parse as its fallback value.
            return property.IsBlank() ? int.MaxValue : property.Parse(int.MaxValue);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxSessions(this License license)
        {
            var property = license.GetExtendedProperty(MaxSessionsKey);
            // Same rules as GetMaxMachines. A blank attribute means unlimited sessions.
            return property.IsBlank() ? int.MaxValue : property.Parse(int.MaxValue);
        }

        /// <summary>
        /// Returns null when the key is absent. The getters above rely on this to apply their
        /// defaults.
        /// </summary>
        public static string GetExtendedProperty(this License license, string key)
        {
            if(license.AdditionalAttributes.GetAll().TryGetValue(key, out var value))
            {
                return value;
            }
            
            return null;
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            return builder.WithExtendedProperty(LicenseTypeKey, licenseType.ToString());
        }
        
        public static ILicenseBuilder WithServerVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithExtendedProperty(ServerVersionKey, version.ToString());
        }
        
        public static ILicenseBuilder WithMaxMachines(this ILicenseBuilder builder, int maxMachines)
        {
            // The value is stored as text. GetMaxMachines reads it back as an int.
            return builder.WithExtendedProperty(MaxMachinesKey, maxMachines.ToString());
        }
        
        public static ILicenseBuilder WithMaxSessions(this ILicenseBuilder builder, int maxSessions)
        {
            return builder.WithExtendedProperty(MaxSessionsKey, maxSessions.ToString());
        }
        
        /// <summary>
        /// This key has no matching getter in this class.
        /// </summary>
        public static ILicenseBuilder WithIpLimit(this ILicenseBuilder builder, int ipLimit)
        {
            return builder.WithExtendedProperty("IpLimit", ipLimit.ToString());
        }
        public static ILicenseBuilder WithCurrentVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithExtendedProperty("CurrentVersion", version.ToString());
        }
        
        /// <summary>
        /// Each call adds a one-entry attribute dictionary, so chained With... calls accumulate
        /// attributes on the same builder.
        /// </summary>
        public static ILicenseBuilder WithExtendedProperty(this ILicenseBuilder builder, string key, string value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { [key] = value });
        }

        public static ILicenseBuilder WithAssemblyKey(this ILicenseBuilder builder, string assemblyName, string assemblyKey)
        {
            // The stored key is the fixed prefix followed by the assembly name, so each module
            // gets its own attribute.
            return builder.WithExtendedProperty($"MySecretAssemblyKey_{assemblyName}", assemblyKey);
        }

        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset expiration)
        {
            // Passes only the DateTime part of the offset to ExpiresAt.
            return builder.ExpiresAt(expiration.DateTime);
        }
    }
}
