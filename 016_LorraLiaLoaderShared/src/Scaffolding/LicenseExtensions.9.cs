using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    /// <summary>
    /// These names are the attribute keys stored inside licenses, so renaming one stops older
    /// licenses from being read.
    /// </summary>
    public static readonly string SettingKeyOne = "ProductName";
    public static readonly string SettingKeyTwo = nameof(License.ProductFeatures);

    public static readonly string SettingKeyThree = $"u{nameof(License.Expiration)}";
    /// <summary>
    /// Same key as SettingKeyThree, so the expiration and creation readers both look up the same
    /// attribute.
    /// </summary>
    public static readonly string SettingKeyFour = $"u{nameof(License.Expiration)}";

    public static readonly string SettingKeyFive = "Version";

    public static readonly string SettingKeySix = nameof(License.Type);

    public static readonly string SettingKeySeven = "u0";
    public static readonly string SettingKeyEight = "a";

    /// <summary>
    /// Passes only when the additional attributes contain the assembly prefix followed by the
    /// assembly name; the license parameter is not read.
    /// </summary>
    public static IValidationChain WithProductCheck(this IStartValidationChain validator, License license,
        string assemblyName)
    {
        var featureKey = $"{LorraLiaApiKeysField.AssemblyPublicKeyFieldPrefix}{assemblyName}";
        var featureSubValidator = validator.AssertThat(x => x.AdditionalAttributes.Contains(featureKey),
            new GeneralValidationFailure { Message = $"License doesn't allow to use assembly {assemblyName}" });
        return featureSubValidator;
    }

    /// <summary>
    /// Passes only when the additional attributes contain the wrapper public key field.
    /// </summary>
    public static IValidationChain WithLicense(this IStartValidationChain validator, License license)
    {
        var key = $"{LorraLiaApiKeysField.WrapperPublicKeyField}";
        var featureSubValidator =
            validator.AssertThat(x => x.AdditionalAttributes.Contains(key), new GeneralValidationFailure { Message = $"License doesn't contain {key}" });
        return featureSubValidator;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetVersion(this License license)
    {
        // Throws instead of returning null when the stored version is missing or cannot be
        // converted.
        return license.GetEnumSafe<Version>(SettingKeyFive) ??
               throw new InvalidOperationException($"Failed to create {nameof(Version)} from license");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetHolderName(this License license)
    {
        // Falls back to the license version text when no holder name is stored, so the result is
        // never null unless GetVersion throws.
        return license.GetProperty<string>(SettingKeyOne)
               ?? license.GetVersion().ToString();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        // A missing, non-string or unparsable value yields MinValue, so a bad entry reads as
        // already expired.
        return license.AdditionalAttributes.GetAll().TryGetValue(SettingKeyThree, out var rawData) &&
               rawData is string subscriptionStartText &&
               DateTimeOffset.TryParse(subscriptionStartText, out var parsedData)
            ? parsedData
            : DateTimeOffset.MinValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this License license)
    {
        // A missing, non-string or unparsable value yields MaxValue.
        return license.AdditionalAttributes.GetAll().TryGetValue(SettingKeyFour, out var rawData) &&
               rawData is string subscriptionEndText &&
               DateTimeOffset.TryParse(subscriptionEndText, out var parsedData)
            ? parsedData
            : DateTimeOffset.MaxValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder licenseBuilder)
    {
        return licenseBuilder.GetEnumSafe<DateTimeOffset>(SettingKeyFour) ??
               throw new InvalidOperationException($"Failed to create {nameof(DateTimeOffset)} from license");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        return license.GetEnumSafe<EyeLicenseType>(SettingKeySix) ??
               throw new InvalidOperationException($"Failed to create {nameof(EyeLicenseType)} from license");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder licenseBuilder)
    {
        // Parsing ignores case, and missing or unknown text yields Undefined rather than throwing.
        return licenseBuilder.GetProperty<string>(SettingKeySix) is string licenseTypeText &&
               Enum.TryParse(licenseTypeText, true, out EyeLicenseType eyeLicenseType)
            ? eyeLicenseType
            : EyeLicenseType.Undefined;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalData(this License license)
    {
        // Returns an empty dictionary when nothing is stored, never null.
        return license.GetProperty<Dictionary<string, string>>(SettingKeyTwo) ??
               (IReadOnlyDictionary<string, string>)new Dictionary<string, string>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        var valueText = license.AdditionalAttributes.Get(SettingKeySeven);
        // int.Parse throws on missing or non-numeric text; GetMaxDevices reads the same key but
        // falls back to 0.
        return int.Parse(valueText);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxDevices(this License license)
    {
        return license.GetEnumSafe<int>(SettingKeySeven) ??
               0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductCode(this License license)
    {
        // Returns null when the key is absent or the stored value is not a string.
        return license.AdditionalAttributes.GetAll().TryGetValue(SettingKeyEight, out var rawText) ? rawText as string : default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderProductCode(this ILicenseBuilder licenseBuilder)
    {
        return licenseBuilder.GetProperty<string>(SettingKeyEight);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithProductCode(this ILicenseBuilder licenseBuilder, string value)
    {
        // Adds an attribute through the builder; repeated calls pass the same key again.
        return licenseBuilder.WithAdditionalAttributes(x => x.Add(SettingKeyEight, value));
    }

    public static string GetFeatureValue(this License license, string propertyName)
    {
        return license.GetProperty<string>(propertyName);
    }

    public static string GetBuilderFeatureValue(this ILicenseBuilder licenseBuilder, string propertyName)
    {
        return licenseBuilder.GetProperty<string>(propertyName);
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder licenseBuilder, EyeLicenseType eyeLicenseType)
    {
        // Stored as the enum name, which GetBuilderLicenseType parses back.
        return licenseBuilder.WithAdditionalAttributes(x => x.Add(SettingKeySix, eyeLicenseType.ToString()));
    }

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder licenseBuilder, Version version)
    {
        return licenseBuilder.WithEnumSafe(SettingKeyFive, version);
    }

    public static ILicenseBuilder WithQuantity(this ILicenseBuilder licenseBuilder, int maxTrustedHwid)
    {
        return licenseBuilder.WithEnumSafe(SettingKeySeven, maxTrustedHwid);
    }

    public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder licenseBuilder, int userId)
    {
        // Writes to the user id field, not to the key that GetMaxDevices reads.
        return licenseBuilder.WithEnumSafe(LorraLiaApiKeysField.UserIdField, userId);
    }

    public static ILicenseBuilder WithUserLimit(this ILicenseBuilder licenseBuilder, int externalId)
    {
        // Writes to the user external id field.
        return licenseBuilder.WithEnumSafe(LorraLiaApiKeysField.UserExternalIdField, externalId);
    }

    public static ILicenseBuilder WithExpiration(this ILicenseBuilder licenseBuilder, DateTimeOffset date)
    {
        // Writes the key that GetExpirationDate and GetCreationDate both read.
        return licenseBuilder.WithEnumSafe(SettingKeyFour, date);
    }
}
