/*
 * Stores and reads license fields as string attributes, on a built License or on an
 * ILicenseBuilder. Every setter goes through SetAttribute, and every getter goes through one of
 * the two GetAttribute overloads. The parse helpers turn missing or malformed text into defaults:
 * null, 0, default date or default enum. A license with missing fields therefore reads quietly
 * instead of throwing. Dates are written in round-trip "O" form and numbers in invariant culture,
 * so values read back the same on any machine locale. The Assert methods start a validation chain
 * for a license and pass it to ValidateAttributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static partial class LicenseExtensions
{
    /// <summary>
    /// Each key's value is its own name, such as "SettingValue1". Renaming one changes the key
    /// stored in licenses.
    /// </summary>
    public static readonly string SettingValue1 = nameof(SettingValue1);
    public static readonly string SettingValue2 = nameof(SettingValue2);
    public static readonly string SettingValue3 = nameof(SettingValue3);
    public static readonly string SettingValue4 = nameof(SettingValue4);
    public static readonly string SettingValue5 = nameof(SettingValue5);
    public static readonly string SettingValue6 = nameof(SettingValue6);
    public static readonly string SettingValue7 = nameof(SettingValue7);
    public static readonly string SettingValue8 = nameof(SettingValue8);

    public static IValidationChain AssertLicenseSignature(this IStartValidationChain validationChain, License license, string publicKey)
    {
        if (license == null)
        {
            throw new ArgumentNullException(nameof(license));
        }

        var chain = validationChain.License(license);
        // An empty or null public key skips attribute validation and returns the bare chain.
        if (string.IsNullOrEmpty(publicKey))
        {
            return chain;
        }

        {
            var result = ValidateAttributes(chain, license, publicKey);
            return result;
        }
    }

    public static IValidationChain AssertLicense(this IStartValidationChain validationChain, License license)
    {
        if (license == null)
        {
            throw new ArgumentNullException(nameof(license));
        }

        var chain = validationChain.License(license);
        var result = ValidateAttributes(chain, license);
        return result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license)
    {
        // Returns null, not a zero version, when the attribute is absent or not a version string.
        return Version.TryParse(GetAttribute(license, SettingValue3), out var version) ? version : null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductName(this License license)
    {
        return GetAttribute(license, SettingValue2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetIssuedDate(this License license)
    {
        return ParseDate(GetAttribute(license, SettingValue1));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        return ParseDate(GetAttribute(license, SettingValue4));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this ILicenseBuilder builder)
    {
        return ParseDate(GetAttribute(builder, SettingValue4));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        return ParseLicenseType(GetAttribute(license, SettingValue7));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this ILicenseBuilder builder)
    {
        return ParseLicenseType(GetAttribute(builder, SettingValue7));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        // Copies the attributes into a new dictionary, so later changes to it do not touch the
        // license.
        return new Dictionary<string, string>(license.AdditionalAttributes.GetAll());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        // Reads the stored text in invariant culture. For example "25" gives 25, while a missing
        // or non-numeric value gives 0.
        return ParseInt(GetAttribute(license, SettingValue5));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetTrialDays(this License license)
    {
        return ParseInt(GetAttribute(license, SettingValue6));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseId(this License license)
    {
        return GetAttribute(license, SettingValue2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseId(this ILicenseBuilder builder)
    {
        return GetAttribute(builder, SettingValue2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithName(this ILicenseBuilder builder, string value)
    {
        return SetAttribute(builder, SettingValue2, value);
    }

    public static string GetAdditionalAttribute(this License license, string key)
    {
        return GetAttribute(license, key);
    }

    public static string GetAdditionalAttribute(this ILicenseBuilder builder, string key)
    {
        return GetAttribute(builder, key);
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value)
    {
        // Stores the enum member name, which ParseLicenseType reads back with Enum.TryParse.
        return SetAttribute(builder, SettingValue7, value.ToString());
    }

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value)
    {
        return SetAttribute(builder, SettingValue3, value?.ToString());
    }

    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
    {
        // Invariant formatting keeps the digits free of culture group separators, matching
        // ParseInt on the read side.
        return SetAttribute(builder, SettingValue5, value.ToString(CultureInfo.InvariantCulture));
    }

    public static ILicenseBuilder WithTrialDays(this ILicenseBuilder builder, int value)
    {
        return SetAttribute(builder, SettingValue6, value.ToString(CultureInfo.InvariantCulture));
    }

    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int value)
    {
        return SetAttribute(builder, SettingValue4, value.ToString(CultureInfo.InvariantCulture));
    }

    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version value)
    {
        return SetAttribute(builder, SettingValue3, value?.ToString());
    }

    public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset value)
    {
        // The round-trip format keeps the offset and sub-second precision, so ParseDate restores
        // the same instant.
        return SetAttribute(builder, SettingValue4, value.ToString("O", CultureInfo.InvariantCulture));
    }

    private static string GetAttribute(License license, string key)
    {
        return license.AdditionalAttributes.Get(key);
    }

    private static string GetAttribute(ILicenseBuilder builder, string key)
    {
        string result = null;
        // The builder only exposes its attributes through a callback. The value is captured into a
        // local, which stays null unless the callback runs before this method returns.
        builder.WithAdditionalAttributes(attributes => result = attributes.Get(key));
        return result;
    }

    private static ILicenseBuilder SetAttribute(ILicenseBuilder builder, string key, string value)
    {
        return builder.WithAdditionalAttributes(attributes =>
        {
            // Any existing entry is removed first, so the key ends up holding only the new value
            // when a field is set twice.
            if (attributes.Contains(key))
            {
                attributes.Remove(key);
            }

            attributes.Add(key, value);
        });
    }

    private static DateTimeOffset ParseDate(string value)
    {
        // Unparsable or missing text yields default(DateTimeOffset), which callers get instead of
        // an exception.
        return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result) ? result : default;
    }

    private static int ParseInt(string value)
    {
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;
    }

    private static EyeLicenseType ParseLicenseType(string value)
    {
        // Enum.TryParse also accepts numeric text, so "1" maps to the member with value 1.
        // Anything else unparsable gives the default member.
        return Enum.TryParse<EyeLicenseType>(value, out var result) ? result : default;
    }
}
