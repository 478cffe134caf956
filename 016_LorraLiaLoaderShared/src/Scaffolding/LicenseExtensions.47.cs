/*
 * Adds license helpers over Standard.Licensing: validation rules, typed readers for license
 * fields, and builder methods that write them. Readers and writers share string keys in the
 * license's additional attributes, such as "EyeLicenseType" and "MaxUsers", so a value set with a
 * With method comes back from the matching Get method. Most readers return a fallback instead of
 * throwing when their attribute is absent or unparsable.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    public static readonly string LoaderSettingOne;
    public static readonly string LoaderSettingTwo;
    public static readonly string LoaderSettingThree;
    public static readonly string LoaderSettingFour;
    public static readonly string LoaderSettingFive;
    public static readonly string LoaderSettingSix;
    public static readonly string LoaderSettingSeven;

    /// <summary>
    /// Builds on ChainWithLicense and adds a case-insensitive product check, so a license whose
    /// "Product" attribute is "Viewer" passes for target "viewer"; the failure message names both
    /// products.
    /// </summary>
    public static IValidationChain ChainWithLicenseAndKey(this IStartValidationChain chain, Standard.Licensing.License license, string targetAppName)
    {
        return chain.ChainWithLicense(license).And().AssertThat(x => string.Equals(x.GetProductName(), targetAppName, StringComparison.OrdinalIgnoreCase), new GeneralValidationFailure { Message = $"License activated for target application {license.GetProductName()}, expected {targetAppName}" });
    }
    
    public static IValidationChain ChainWithLicense(this IStartValidationChain chain, Standard.Licensing.License license)
    {
        // Adds two checks against the current UTC time: expiration must not have passed, and
        // creation must not lie in the future. Both lambdas read the captured license, not the
        // value handed to the lambda by the chain.
        return chain.AssertThat(x => license.GetExpirationDate() >= DateTimeOffset.UtcNow, new GeneralValidationFailure { Message = $"License expired at {license.GetExpirationDate()}" }).And().AssertThat(x => license.GetCreationDate() <= DateTimeOffset.UtcNow, new GeneralValidationFailure { Message = $"License creation date {license.GetCreationDate()} is in the future" });
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this Standard.Licensing.License license)
    {
        return license.Customer?.Name;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductName(this Standard.Licensing.License license)
    {
        return license.AdditionalAttributes?.Get("Product");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this Standard.Licensing.License license)
    {
        // Parses with the invariant culture and treats a value without an offset as UTC. A missing
        // or bad value gives DateTimeOffset.MinValue, which always passes the creation-date check
        // in ChainWithLicense.
        return DateTimeOffset.TryParse(license.AdditionalAttributes?.Get("CreationDate"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var result) ? result : DateTimeOffset.MinValue;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this Standard.Licensing.License license)
    {
        // Relabels the stored expiration as UTC without converting it, so a stored 10:00 is read
        // as 10:00 UTC whatever its original kind.
        return new DateTimeOffset(DateTime.SpecifyKind(license.Expiration, DateTimeKind.Utc));
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this Standard.Licensing.License license)
    {
        // Falls back to EyeLicenseType.Unknown when the attribute is missing or does not parse;
        // this overload parses case-sensitively.
        return Enum.TryParse(license.AdditionalAttributes?.Get("EyeLicenseType"), out EyeLicenseType result) ? result : EyeLicenseType.Unknown;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this Standard.Licensing.License license)
    {
        // Returns an immutable snapshot, or null when the license has no additional attributes.
        return license.AdditionalAttributes?.GetAll().ToImmutableDictionary();
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this Standard.Licensing.License license)
    {
        return license.Quantity;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxUsers(this Standard.Licensing.License license)
    {
        // Returns -1 when MaxUsers is missing or is not an invariant integer, e.g. "25" gives 25
        // and "abc" gives -1.
        return int.TryParse(license.AdditionalAttributes?.Get("MaxUsers"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : -1;
    }
    
    public static string GetAdditionalAttribute(this Standard.Licensing.License license, string fieldName)
    {
        return license.AdditionalAttributes?.Get(fieldName);
    }
    
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType eyeType)
    {
        return builder.WithAttribute("EyeLicenseType", eyeType.ToString());
    }
    
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
    {
        return builder.WithAttribute("ProductVersion", version?.ToString());
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int quantity)
    {
        // The quantity is stored through the builder's maximum-utilization setting rather than as
        // an additional attribute.
        return builder.WithMaximumUtilization(quantity);
    }
    
    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int maxUsers)
    {
        return builder.WithAttribute("MaxUsers", maxUsers.ToString(CultureInfo.InvariantCulture));
    }
    
    public static ILicenseBuilder WithTrialDays(this ILicenseBuilder builder, int trialDays)
    {
        return builder.WithAttribute("TrialDays", trialDays.ToString(CultureInfo.InvariantCulture));
    }
    
    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version version)
    {
        return builder.WithAttribute("MinimumVersion", version?.ToString());
    }
    
    public static ILicenseBuilder WithAttribute(this ILicenseBuilder builder, string name, string value)
    {
        // Central writer for the typed With methods; values are stored as strings, and a null
        // version from WithProductVersion or WithMinimumVersion arrives here as a null value.
        return builder.WithAdditionalAttributes(x => x.Add(name, value));
    }
    
    public static ILicenseBuilder WithTag(this ILicenseBuilder builder, string name, string value)
    {
        // Tags go into product features, not additional attributes, so GetAdditionalAttribute and
        // the other readers here do not see them.
        return builder.WithProductFeatures(x => x.Add(name, value));
    }
    
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset expirationTime)
    {
        // Converts to UTC before storing, e.g. 12:00 at +02:00 is stored as 10:00 UTC, which
        // GetExpirationDate then reads back as UTC.
        return builder.ExpiresAt(expirationTime.UtcDateTime);
    }
}
