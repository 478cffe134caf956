/*
 * Maps license fields and metadata to named keys, reads values back from licenses and builders,
 * and adds two checks to a Standard.Licensing validation chain. Builder methods write each value
 * as text into additional attributes, and matching getters read it back under the same key and
 * parse it: WithClientVersion pairs with GetProductVersion, WithQuantity with GetQuantity,
 * WithDeviceLimit with GetFeatureCount and WithLicenseType with GetLicenseType. The getters parse
 * with no fallback, so malformed attribute text makes them throw.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseValidationExtensions {
    /// <summary>
    /// nameof yields the plain property names, so the first four keys are the strings Expiration,
    /// Issuer, Issued and Metadata.
    /// </summary>
    public static readonly string ValidationKey1 = nameof(License.Expiration);
    public static readonly string ValidationKey2 = nameof(License.Issuer);
    public static readonly string ValidationKey3 = nameof(License.Issued);
    public static readonly string ValidationKey4 = nameof(License.Metadata);
    public static readonly string ValidationKey5 = CoreMetadata.MaxAssemblies; 
    public static readonly string ValidationKey6 = CoreMetadata.LicenseTypeKey;
    public static readonly string ValidationKey7 = CoreMetadata.MaxUsers;
    public static readonly string ValidationKey8 = CoreMetadata.MinVersion;

    /// <summary>
    /// Compares the stored product version with minVersion component by component, so a license
    /// marked 1.2 fails a minimum of 1.10 because 2 is less than 10; the lambda ignores its
    /// argument and reads the captured license.
    /// </summary>
    public static IValidationChain ValidateChainWithKey(this IStartValidationChain chain, License license, string minVersion) => 
        chain.ValidateCustomData(x => license.GetProductVersion() >= Version.Parse(minVersion), "License expired (wrong version)");

    /// <summary>
    /// Both sides are in UTC, so the offset stored on Expiration does not matter, and the license
    /// still passes at the exact instant it expires.
    /// </summary>
    public static IValidationChain ValidateChainWithLicense(this IStartValidationChain chain, License license) => 
        chain.ValidateCustomData(x => license.Expiration.UtcDateTime >= DateTime.UtcNow, "License expired");

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license) => Version.Parse(license.Metadata[ValidationKey8]);
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License license) => license.Issuer; 
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this License license) => license.Issued; 
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license) => license.Issued; 
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license) => license.Expiration;
    
    /// <summary>
    /// Enum.Parse matches names case-sensitively and also accepts numeric text, so a value written
    /// by WithLicenseType, which stores the enum's ToString, reads back as the same member.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license) => Enum.Parse<EyeLicenseType>(license.Metadata[ValidationKey6]); 
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder) => Enum.Parse<EyeLicenseType>(builder.Metadata[ValidationKey6]); 
    
    /// <summary>
    /// Exposes the license's metadata object itself through a read-only interface.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) => license.Metadata;

    /// <summary>
    /// int.Parse reads the text WithQuantity wrote with int.ToString; both use the current culture.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license) => int.Parse(license.Metadata[ValidationKey5]);
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetFeatureCount(this License license) => int.Parse(license.Metadata[ValidationKey7]);
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductId(this License license) => license.Metadata[CoreMetadata.PrivateKeyName];
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderProductId(this ILicenseBuilder license) => license.Metadata[CoreMetadata.PrivateKeyName];
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder license, string value) {
        return license.WithAdditionalAttribute(CoreMetadata.PrivateKeyName, value);
    }
    
    /// <summary>
    /// Raw lookups by any key, for attributes without a typed getter.
    /// </summary>
    public static string GetAttribute(this License license, string name) => license.Metadata[name];
    
    public static string GetBuilderAttribute(this ILicenseBuilder license, string name) => license.Metadata[name];

    public static ILicenseBuilder WithClientVersion(this ILicenseBuilder builder, Version value) {
        return builder.WithAdditionalAttribute(ValidationKey8, value.ToString());
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value) {
        return builder.WithAdditionalAttribute(ValidationKey5, value.ToString());
    }
    
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value) {
        return builder.WithAdditionalAttribute(ValidationKey6, value.ToString());
    }
    
    public static ILicenseBuilder WithDeviceLimit(this ILicenseBuilder builder, int value) {
        return builder.WithAdditionalAttribute(ValidationKey7, value.ToString());
    }

    public static ILicenseBuilder WithValidityDays(this ILicenseBuilder builder, int value) {
        // Stores the moment value days after now in round-trip format, e.g. 30 gives a UTC
        // timestamp 30 days ahead ending in +00:00; a negative value gives a past moment.
        return builder.WithAdditionalAttribute(ValidationKey1, DateTimeOffset.UtcNow.AddDays(value).ToString("O"));
    }
    
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value) {
        return builder.WithAdditionalAttribute(ValidationKey2, value.ToString());
    }
    
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset value) {
        return builder.WithAdditionalAttribute(ValidationKey3, value.ToString("O"));
    }
}
