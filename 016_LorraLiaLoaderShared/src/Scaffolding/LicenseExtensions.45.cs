/*
 * Reads and writes named additional attributes on Standard.Licensing licenses. The With* methods
 * add one-entry attribute dictionaries to an ILicenseBuilder, and the Get* methods read the same
 * keys back from a License. Values are stored as strings, with numbers and dates written in
 * invariant culture so the invariant parsing on the read side accepts them. Two builder-side
 * getters ignore the builder and return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    public static readonly string LicenseDataKey1;
    public static readonly string LicenseDataKey2;
    public static readonly string LicenseDataKey3;
    public static readonly string LicenseDataKey4;
    public static readonly string LicenseDataKey5;
    public static readonly string LicenseDataKey6;
    public static readonly string LicenseDataKey7;
    public static readonly string LicenseDataKey8;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license)
    {
        // Version.Parse throws if the max_version value is null or not a valid version string;
        // WithProductVersion writes this key.
        return Version.Parse(license.AdditionalAttributes.Get("max_version"));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetUserName(this License license)
    {
        return license.AdditionalAttributes.Get("user_name");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetIssuedDate(this License license)
    {
        // DateTimeOffset.Parse throws if the issued value is null or unparsable.
        return DateTimeOffset.Parse(license.AdditionalAttributes.Get("issued"), CultureInfo.InvariantCulture);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        // Reads the absolute_expire value that WithExpirationDate writes in round-trip form, so
        // the stored time and offset come back unchanged.
        return DateTimeOffset.Parse(license.AdditionalAttributes.Get("absolute_expire"), CultureInfo.InvariantCulture);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder)
    {
        // The builder is not consulted; the result is always 365 days after the current UTC time.
        return DateTimeOffset.UtcNow.AddDays(365.0);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // The raw type text is passed to ToEnum along with EyeLicenseType.Invalid; WithLicenseType
        // stores the enum member name under the same key.
        return license.AdditionalAttributes.Get("type").ToEnum<EyeLicenseType>(EyeLicenseType.Invalid);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder)
    {
        // Returns a constant that does not depend on the builder.
        return EyeLicenseType.ShortTerm;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAttributes(this License license)
    {
        // Builds a new dictionary with one entry per attribute key; ToDictionary throws
        // ArgumentException if two entries share a key.
        return license.AdditionalAttributes.GetAll().ToDictionary(arg => arg.Key, arg => arg.Value.ToString());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetFeatureCount(this License license)
    {
        // A missing or non-numeric min_connections value yields 0 instead of throwing. For
        // example, "12" gives 12, while "abc" or null gives 0.
        return int.TryParse(license.AdditionalAttributes.Get("min_connections"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var count) ? count : 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        // Reads max_connections, the key that both WithQuantity and WithMaxConnections write.
        return int.TryParse(license.AdditionalAttributes.Get("max_connections"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var count) ? count : 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseTypeName(this License license)
    {
        return license.AdditionalAttributes.Get("type");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithUserName(
        this ILicenseBuilder builder,
        string userName)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "user_name", userName } });
    }

    public static string GetAttributeOrDefault(this License license, string key)
    {
        var value = license.AdditionalAttributes.Get(key);
        // A missing attribute becomes the literal "Unknown" rather than null.
        return value == null ? "Unknown" : value.ToString();
    }

    public static ILicenseBuilder WithLicenseType(
        this ILicenseBuilder builder,
        EyeLicenseType licenseType)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "type", licenseType.ToString() } });
    }

    public static ILicenseBuilder WithProductVersion(
        this ILicenseBuilder builder,
        Version version)
    {
        // A null version throws NullReferenceException here.
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "max_version", version.ToString() } });
    }

    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int count)
    {
        // Invariant formatting writes 1000 as "1000" with no group separators, which the invariant
        // TryParse in GetQuantity reads back.
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "max_connections", count.ToString(CultureInfo.InvariantCulture) } });
    }

    public static ILicenseBuilder WithFeatureCount(this ILicenseBuilder builder, int count)
    {
        // Writes min_connections, the key GetFeatureCount reads.
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "min_connections", count.ToString(CultureInfo.InvariantCulture) } });
    }

    public static ILicenseBuilder WithMaxConnections(this ILicenseBuilder builder, int count)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "max_connections", count.ToString(CultureInfo.InvariantCulture) } });
    }

    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version version)
    {
        // Writes min_version, a separate key from the max_version that GetProductVersion reads.
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "min_version", version.ToString() } });
    }

    public static ILicenseBuilder WithExpirationDate(
        this ILicenseBuilder builder,
        DateTimeOffset expirationDate)
    {
        // The "O" format is the ISO 8601 round-trip form with offset and fractional seconds, and
        // GetExpirationDate parses it back.
        return builder.WithAdditionalAttributes(new Dictionary<string, string> { { "absolute_expire", expirationDate.ToString("O", CultureInfo.InvariantCulture) } });
    }
}
