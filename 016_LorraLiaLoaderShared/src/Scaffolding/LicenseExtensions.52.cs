/*
 * Extension methods over Standard.Licensing's License and ILicenseBuilder that store
 * loader-specific data as additional attributes and read it back. Each attribute-writing With
 * method adds a pair under a LoaderLicenseAttributes key. The Get readers look up the same keys,
 * parse the text, and fall back to a default or the Customer record when a value is missing. The
 * two Validate methods add username and client-version checks to a validation chain.
 */
namespace LorraLia.Loader.Shared.Scaffolding;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using JetBrains.Annotations;
using Org.BouncyCastle.Security;
using Standard.Licensing;
using Standard.Licensing.Validation;
using Validation;

public static class LicenseExtensions
{
    public static readonly string ConfigKeyOne;
    public static readonly string ConfigKeyTwo;
    public static readonly string ConfigKeyThree;
    public static readonly string ConfigKeyFour;
    public static readonly string ConfigKeyFive;
    public static readonly string ConfigKeySix;
    public static readonly string ConfigKeySeven;

    /// <summary>
    /// Passes the license and user name straight to MatchUsername; no assembly key is examined
    /// here.
    /// </summary>
    public static IValidationChain ValidateAssemblyKey(this IStartValidationChain chain, License license, string userName)
    {
        return chain.MatchUsername(license, userName);
    }
    
    public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
    {
        // Only Major, Minor and Build of the running loader's version are passed, so Revision is
        // not part of the comparison input.
        var clientVersion = LoaderLicenseValidationShared.CurrentVersion;
        return chain.MatchClientVersion(license, clientVersion.Major, clientVersion.Minor, clientVersion.Build);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseId(this License license)
    {
        // Prefers the Username attribute and falls back to Customer.Name when that attribute is
        // absent.
        return license.GetFeatureValue(LoaderLicenseAttributes.Username) ?? license.Customer.Name;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this License license)
    {
        // Returns an email address: the Email attribute if set, otherwise Customer.Email.
        return license.GetFeatureValue(LoaderLicenseAttributes.Email) ?? license.Customer.Email;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpiration(this License license)
    {
        return license.Expiration;
    }
            
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // When ParseNullableEnum yields null, the type defaults to EyeLicenseType.Unknown.
        return license.GetFeatureValue(LoaderLicenseAttributes.Type).ParseNullableEnum<EyeLicenseType>() ?? EyeLicenseType.Unknown;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        // Keeps only keys that start with ModulePrefix, ignoring case, and strips that prefix;
        // with a prefix of "mod.", the pair "MOD.Foo"="1" becomes "Foo"="1". A null GetAll result
        // gives an empty map. Keys that differ only in prefix case, such as "mod.A" and "MOD.A",
        // both map to "A", and ToDictionary throws on the duplicate.
        return (license.AdditionalAttributes.GetAll() ?? new Dictionary<string, string>())
            .Where(x => x.Key.StartsWith($"{LoaderLicenseAttributes.ModulePrefix}", StringComparison.OrdinalIgnoreCase))
            .ToDictionary(
                x => x.Key[LoaderLicenseAttributes.ModulePrefix.Length..],
                x => x.Value);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        // Defaults to 1 device when DevicesTotal is missing or ParseNullableInt32 yields null.
        return license.GetFeatureValue(LoaderLicenseAttributes.DevicesTotal).ParseNullableInt32() ?? 1;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetActivationCount(this License license)
    {
        // Defaults to 0 used devices under the same rule.
        return license.GetFeatureValue(LoaderLicenseAttributes.DevicesUsed).ParseNullableInt32() ?? 0;
    }

    public static string? GetFeatureValue(this License license, string key)
    {
        // A null result is what the readers above treat as a missing attribute when they apply
        // their defaults.
        return license.AdditionalAttributes.Get(key);
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType type)
    {
        // Stores the enum member's name, which GetLicenseType parses back.
        return builder.WithAdditionalAttribute(LoaderLicenseAttributes.Type, type.ToString());
    }
    
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version clientVersion)
    {
        // Stored as Version.ToString text, such as "2.1.0".
        return builder.WithAdditionalAttribute(LoaderLicenseAttributes.ClientVersion, clientVersion.ToString());
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int devicesTotal)
    {
        return builder.WithAdditionalAttribute(LoaderLicenseAttributes.DevicesTotal, $"{devicesTotal}");
    }
    
    /// <summary>
    /// Writes DevicesUsed, the same attribute GetActivationCount reads.
    /// </summary>
    public static ILicenseBuilder WithActivationLimit(this ILicenseBuilder builder, int usedDevices)
    {
        return builder.WithAdditionalAttribute(LoaderLicenseAttributes.DevicesUsed, $"{usedDevices}");
    }

    public static ILicenseBuilder WithAdditionalAttribute(this ILicenseBuilder builder, string key, string value)
    {
        // Wraps one pair in a one-entry dictionary for WithAdditionalAttributes; the
        // single-attribute helpers in this class go through it.
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { key, value } });
    }
    
    public static ILicenseBuilder WithCustomerInfo(this ILicenseBuilder builder, string username, string email)
    {
        // GetLicenseId and GetCustomerName read these two attributes before falling back to the
        // Customer record.
        builder = builder.WithAdditionalAttribute(LoaderLicenseAttributes.Username, username);
        return builder.WithAdditionalAttribute(LoaderLicenseAttributes.Email, email);
    }
    
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset date)
    {
        // date.Date keeps only the calendar day at midnight, dropping the time and offset, so an
        // input of 18:30 on a given day expires at 00:00 that day.
        return builder.ExpiresAt(date.Date);
    }
}
