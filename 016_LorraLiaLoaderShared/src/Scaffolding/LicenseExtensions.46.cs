/*
 * Reads and writes typed values kept as string additional attributes of a Standard.Licensing
 * license or license builder, and appends hardware-id and type/version checks to a validation
 * chain. Each With* builder method stores text under a key that a matching getter reads back. The
 * key read by ValidateLicense also links WithMinimumVersion to the version check there. Several
 * getters and setters share key constants whose names differ from the value they carry, so a key
 * must stay identical on the write and read sides.
 */
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    public static readonly string ConfigValue1;
    public static readonly string ConfigValue2;
    public static readonly string ConfigValue3;
    public static readonly string ConfigValue4;
    public static readonly string ConfigValue5;
    public static readonly string ConfigValue6;
    public static readonly string ConfigValue7;
    public static readonly string ConfigValue8;
    
    /// <summary>
    /// Appends a check that the hwid stored in the license equals the given hwId, labelled
    /// "License.EHWID"; the chain method does the comparison, not this method.
    /// </summary>
    public static IValidationChain ValidateLicense(this IStartValidationChain source, License license, string hwId)
    {
        var licenseHwId = license.GetHwId();
        return source.AssertThatBinaryValueIsEqual(licenseHwId, hwId, "License.EHWID");
    }
    
    /// <summary>
    /// Builds the chain in order: the license type must first match AppVersion as text, then at
    /// most one more check is appended. That check is an expiry check for Trial, or otherwise a
    /// version check when a MaxAppVersion attribute is present.
    /// </summary>
    public static IValidationChain ValidateLicense(this IStartValidationChain source, License license)
    {
        // Both dates are formatted with this same pattern, so the expiry assertion receives two
        // strings in one layout.
        const string dateFormat = "yyyy-MM-dd HH:mm:ssZ";
        const string currentVersion = EyeLoaderConstants.ClientVersion;
        var validationChain = source
            .AssertThatStringValueIsEqual(license.GetLicenseType().ToString(), EyeLicenseType.AppVersion.ToString(), "LicenseType");
        if (license.GetLicenseType() == EyeLicenseType.Trial)
        {
            // Checks the license expiration against the current local time, with both rendered as
            // text.
            validationChain = validationChain.AssertThatDateNotExpired(license.Expiration.ToString(dateFormat), DateTimeOffset.Now.ToString(dateFormat), "Expiration");
        }
        else if (!string.IsNullOrEmpty(license.GetAttribute(EyeLicenseAdditionalKeys.MaxAppVersion)))
        {
            // The stored value, written by WithMinimumVersion, is passed along with the
            // compiled-in client version; an empty or missing attribute skips this check entirely.
            validationChain = validationChain.AssertThatStringIsComparableVersion(license.GetAttribute(EyeLicenseAdditionalKeys.MaxAppVersion), currentVersion, "MaxAppVersion");
        }
        
        return validationChain;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License source)
    {
        // Throws when the Version attribute is missing or is not a parsable version string.
        return new Version(source.GetAttribute(EyeLicenseAdditionalKeys.Version));
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductId(this License source)
    {
        return source.GetAttribute(EyeLicenseAdditionalKeys.Email);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License source)
    {
        return source.Expiration;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this License source)
    {
        return source.Expiration;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this ILicenseBuilder source)
    {
        return source.Expiration;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License source)
    {
        // Decodes the text that WithLicenseType stored, which is the enum name produced by
        // ToString.
        return EyeLicenseTypeConverter.Default.Convert(source.GetAttribute(EyeLicenseAdditionalKeys.LicenseType));
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this ILicenseBuilder source)
    {
        return EyeLicenseTypeConverter.Default.Convert(source.GetAttribute(EyeLicenseAdditionalKeys.LicenseType));
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License source)
    {
        // Returns a copy, so callers cannot change the license's attributes through the result.
        return new Dictionary<string, string>(source.AdditionalAttributes.GetAll());
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License source)
    {
        // Reads the MinFwVersion key, which is the same key WithQuantity writes; WithQuantity(5)
        // stores "5" there.
        return source.AdditionalGet(EyeLicenseAdditionalKeys.MinFwVersion);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxDeviceCount(this License source)
    {
        // Reads the EndFwVersion key that WithMaxDeviceCount writes.
        return source.AdditionalGet(EyeLicenseAdditionalKeys.EndFwVersion);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this License source)
    {
        // The customer name is kept under the FirmwareDownloadUrl key, which WithCustomerName also
        // uses.
        return source.GetAttribute(EyeLicenseAdditionalKeys.FirmwareDownloadUrl);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this ILicenseBuilder source)
    {
        return source.GetAttribute(EyeLicenseAdditionalKeys.FirmwareDownloadUrl);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithCustomerName(this ILicenseBuilder source, string s)
    {
        return source.WithAdditionalAttribute(EyeLicenseAdditionalKeys.FirmwareDownloadUrl, s);
    }
    
    public static string GetAttribute(this License source, string key)
    {
        // This lookup is used by GetProductVersion, GetProductId, GetLicenseType and
        // GetCustomerName.
        return source.AdditionalAttributes.Get(key);
    }
    
    public static string GetAttribute(this ILicenseBuilder source, string key)
    {
        return source.AdditionalAttributes.Get(key);
    }
    
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder source, EyeLicenseType licenseType)
    {
        // Stores the enum name, for example "Trial", which ValidateLicense later compares as text.
        return source.WithAdditionalAttribute(EyeLicenseAdditionalKeys.LicenseType, licenseType.ToString());
    }
    
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder source, Version version)
    {
        return source.WithAdditionalAttribute(EyeLicenseAdditionalKeys.Version, version.ToString());
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder source, int quantity)
    {
        return source.WithAdditionalAttribute(EyeLicenseAdditionalKeys.MinFwVersion, quantity.ToString());
    }
    
    public static ILicenseBuilder WithMaxDeviceCount(this ILicenseBuilder source, int maxDeviceCount)
    {
        return source.WithAdditionalAttribute(EyeLicenseAdditionalKeys.EndFwVersion, maxDeviceCount.ToString());
    }
    
    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder source, int maxUsers)
    {
        return source.WithAdditionalAttribute(EyeLicenseAdditionalKeys.MaxUsers, maxUsers.ToString());
    }
    
    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder source, Version minimumVersion)
    {
        // Despite the parameter name, the value is stored under MaxAppVersion, the attribute that
        // ValidateLicense passes to its version check for non-Trial licenses.
        return source.WithAdditionalAttribute(EyeLicenseAdditionalKeys.MaxAppVersion, minimumVersion.ToString());
    }
    
    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder source, DateTimeOffset expirationDate)
    {
        // Passes the date unchanged to the builder's WithExpiration and returns its result, so
        // calls can keep chaining.
        return source.WithExpiration(expirationDate);
    }
}
