/*
 * Reads and writes product settings that are stored as string attributes on a Standard.Licensing
 * license or license builder, keyed by the eight names declared below. The setters on
 * ILicenseBuilder return the builder so calls can chain. Each getter parses the stored text back:
 * dates via DateTimeOffset.Parse, counts via int.Parse, the version via Version. The two
 * validation helpers plug an expiry check built on GetExpirationDate into the library's validation
 * chain. Several accessors share a key, so their values are not independent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    /// <summary>
    /// Attribute keys; a getter and a setter only round-trip a value when both use the same
    /// constant.
    /// </summary>
    public static readonly string SettingKeyOne = "Version";
    public static readonly string SettingKeyTwo = "LicenseOwner";
    public static readonly string SettingKeyThree = "NumberOfLicenses";
    public static readonly string SettingKeyFour = "LicenseType";
    public static readonly string SettingKeyFive = "LicensePageLimit";
    public static readonly string SettingKeySix = "LicenseMessage";
    public static readonly string SettingKeySeven = "ValidUntil";
    public static readonly string SettingKeyEight = "CreationDate";

    public static IValidationChain ValidateWithKey(this IStartValidationChain startValidationChain, License license, string message)
    {
        // Same expiry test as ValidateLicense but reports the caller's message; the lambda ignores
        // its argument and reads the captured license, taking DateTimeOffset.Now each time it is
        // invoked.
        return startValidationChain.AssertThat(_ => license.GetExpirationDate() > DateTimeOffset.Now, new GeneralValidationFailure { Message = message });
    }
    
    public static IValidationChain ValidateLicense(this IStartValidationChain startValidationChain, License license)
    {
        // The comparison is strict, so a ValidUntil equal to now already fails with "License
        // expired".
        return startValidationChain.AssertThat(_ => license.GetExpirationDate() > DateTimeOffset.Now, new GeneralValidationFailure { Message = "License expired" });
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license)
    {
        // Throws if the Version attribute is missing or not in major.minor[.build[.revision]]
        // form.
        return new Version(license.AdditionalAttributes.Get(SettingKeyOne));
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License license)
    {
        return license.AdditionalAttributes.Get(SettingKeyTwo);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        // Parses ValidUntil, which WithTrialDays writes in round-trip ("O") format so the offset
        // and fractional seconds survive; missing or malformed text makes Parse throw.
        return DateTimeOffset.Parse(license.AdditionalAttributes.Get(SettingKeySeven));
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this License license)
    {
        // Reads CreationDate, the key WithExpirationDate writes.
        return DateTimeOffset.Parse(license.AdditionalAttributes.Get(SettingKeyEight));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder licenseBuilder)
    {
        return DateTimeOffset.Parse(licenseBuilder.AdditionalAttributes.Get(SettingKeySeven));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // Absent or unrecognised text yields the value 0 of EyeLicenseType instead of throwing;
        // the match is case-sensitive, and numeric text such as "2" also parses.
        return Enum.TryParse<EyeLicenseType>(license.AdditionalAttributes.Get(SettingKeyFour), out var licenseType) ? licenseType : default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder licenseBuilder)
    {
        return Enum.TryParse<EyeLicenseType>(licenseBuilder.AdditionalAttributes.Get(SettingKeyFour), out var licenseType) ? licenseType : default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetProductFeatures(this License license)
    {
        // Returns every attribute, not only feature entries, as an immutable copy, so later
        // changes to the license attributes do not show through.
        return license.AdditionalAttributes.GetAll().ToImmutableDictionary();
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        // int.Parse uses the current culture and throws on missing or non-numeric text;
        // WithQuantity stores 5 as "5", which parses back to 5.
        return int.Parse(license.AdditionalAttributes.Get(SettingKeyThree));
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxUsers(this License license)
    {
        // Reads LicensePageLimit, the key WithMaxUsers writes.
        return int.Parse(license.AdditionalAttributes.Get(SettingKeyFive));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetEmailAddress(this License license)
    {
        // Reads LicenseMessage; WithLicenseeName, GetBuilderLicenseeName, GetFeatureValue and
        // GetBuilderFeatureValue use this key too, while GetLicenseeName reads LicenseOwner.
        return license.AdditionalAttributes.Get(SettingKeySix);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderLicenseeName(this ILicenseBuilder licenseBuilder)
    {
        return licenseBuilder.AdditionalAttributes.Get(SettingKeySix);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder licenseBuilder, string value)
    {
        // Writes LicenseMessage, which GetBuilderLicenseeName and GetEmailAddress read back.
        licenseBuilder.AdditionalAttributes.Add(SettingKeySix, value);
        return licenseBuilder;
    }
        
    public static string GetFeatureValue(this License license, string defaultValue)
    {
        // The fallback applies only when Get returns null.
        return license.AdditionalAttributes.Get(SettingKeySix) ?? defaultValue;
    }

    public static string GetBuilderFeatureValue(this ILicenseBuilder licenseBuilder, string defaultValue)
    {
        return licenseBuilder.AdditionalAttributes.Get(SettingKeySix) ?? defaultValue;
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder licenseBuilder, EyeLicenseType value)
    {
        licenseBuilder.AdditionalAttributes.Add(SettingKeyFour, value.ToString());
        return licenseBuilder;
    }
    
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder licenseBuilder, Version value)
    {
        // Writes the Version key, the same one WithMinimumVersion writes and GetProductVersion
        // reads.
        licenseBuilder.AdditionalAttributes.Add(SettingKeyOne, value.ToString());
        return licenseBuilder;
    }

    public static ILicenseBuilder WithQuantity(this ILicenseBuilder licenseBuilder, int value)
    {
        licenseBuilder.AdditionalAttributes.Add(SettingKeyThree, value.ToString());
        return licenseBuilder;
    }
    
    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder licenseBuilder, int value)
    {
        licenseBuilder.AdditionalAttributes.Add(SettingKeyFive, value.ToString());
        return licenseBuilder;
    }

    public static ILicenseBuilder WithTrialDays(this ILicenseBuilder licenseBuilder, int value)
    {
        // Stores now plus value days as ValidUntil; with 30, ValidateLicense passes until 30 days
        // after this call, and a negative value gives a date already past.
        licenseBuilder.AdditionalAttributes.Add(SettingKeySeven, DateTimeOffset.Now.AddDays(value).ToString("O"));
        return licenseBuilder;
    }

    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder licenseBuilder, Version value)
    {
        licenseBuilder.AdditionalAttributes.Add(SettingKeyOne, value.ToString());
        return licenseBuilder;
    }
    
    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder licenseBuilder, DateTimeOffset value)
    {
        // Stores the date under CreationDate, which GetCreationDate reads back; GetExpirationDate
        // and the validators read ValidUntil, which WithTrialDays writes.
        licenseBuilder.AdditionalAttributes.Add(SettingKeyEight, value.ToString("O"));
        return licenseBuilder;
    }
}
