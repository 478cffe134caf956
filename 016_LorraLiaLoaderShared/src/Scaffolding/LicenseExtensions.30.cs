/*
 * Stores license fields as string attributes on Standard.Licensing licenses and builders, under
 * the keys Setting1 to Setting8, and reads them back with defaults. The With builder methods write
 * the text that the Get readers later parse, so both sides must agree on the format: Version text,
 * Unix seconds, enum names and plain integers. The two validation chains combine an expiry check,
 * an optional minimum-version check and, in one chain, an optional app hash check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    /// <summary>
    /// Each key's text is its own field name, e.g. Setting3 holds "Setting3". Renaming a field
    /// therefore changes the stored key, and existing licenses will no longer match it.
    /// </summary>
    public static readonly string Setting1 = nameof(Setting1);
    public static readonly string Setting2 = nameof(Setting2);
    public static readonly string Setting3 = nameof(Setting3);
    public static readonly string Setting4 = nameof(Setting4);
    public static readonly string Setting5 = nameof(Setting5);
    public static readonly string Setting6 = nameof(Setting6);
    public static readonly string Setting7 = nameof(Setting7);
    public static readonly string Setting8 = nameof(Setting8);
    
    public static IValidationChain ExpirationDateAndMinVersionAndAppHashIfPresent(
        this IStartValidationChain chain,
        License license,
        string appHash)
    {
        // The failure messages, including the HowToResolve text, are built here as the chain is
        // assembled.
        return chain
            .AssertThat(
                _ => license.GetExpirationDate() >= DateTimeOffset.UtcNow,
                new LicenseExpiredValidationFailure
                {
                    Message = "License has expired"
                })
            .And()
            .AssertThat(
                _ => string.IsNullOrEmpty(appHash) || string.Equals(appHash, license.GetAppHash(), StringComparison.OrdinalIgnoreCase),
                new GeneralValidationFailure
                {
                    Message = "License was generated for different app",
                    HowToResolve = $"App hash must match. Expected: '{license.GetAppHash()}', actual: '{appHash}'"
                })
            .And()
            .AssertThat(
                _ => !Version.TryParse(license.GetAttribute(Setting5), out var minVersion) || license.GetVersion() >= minVersion,
                new GeneralValidationFailure
                {
                    Message = $"Required minimum version doesn't not match actual value, expected: {license.GetAttribute(Setting5)}, actual: {license.GetVersion()}"
                });
    }
    
    public static IValidationChain ExpirationDateAndMinVersionIfPresent(
        this IStartValidationChain chain,
        License license)
    {
        return chain
            .AssertThat(
                _ => license.GetExpirationDate() >= DateTimeOffset.UtcNow,
                new LicenseExpiredValidationFailure
                {
                    Message = "License has expired"
                })
            .And()
            .AssertThat(
                _ => !Version.TryParse(license.GetAttribute(Setting5), out var minVersion) || license.GetVersion() >= minVersion,
                new GeneralValidationFailure
                {
                    Message = $"Required minimum version lower that license actual value, expected: >= {license.GetAttribute(Setting5)}, actual: {license.GetVersion()}"
                });
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetVersion(this License license)
    {
        // A missing or unparsable Setting1 gives new Version(), which is 0.0.
        return Version.TryParse(license.AdditionalAttributes.Get(Setting1), out var version) ? version : new Version();
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetAppHash(this License license)
    {
        return license.AdditionalAttributes.Get(Setting4) ?? string.Empty;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        // The value is read as seconds since the Unix epoch, at offset zero. A value outside
        // DateTimeOffset's range makes FromUnixTimeSeconds throw ArgumentOutOfRangeException.
        return long.TryParse(license.AdditionalAttributes.Get(Setting3), out var seconds) ? DateTimeOffset.FromUnixTimeSeconds(seconds) : default;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDateUtc(this License license)
    {
        return license.GetExpirationDate().ToUniversalTime();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this ILicenseBuilder builder)
    {
        return long.TryParse(builder.GetAttribute(Setting3), out var seconds) ? DateTimeOffset.FromUnixTimeSeconds(seconds) : default;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // Enum.Parse throws ArgumentException when Setting8 is missing (read as empty text) or
        // names no member; numeric text is also accepted.
        return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), license.AdditionalAttributes.Get(Setting8) ?? "");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this ILicenseBuilder builder)
    {
        // This parses the builder's attribute the same way; a missing Setting8 comes back from
        // GetAttribute as "" and throws.
        return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), builder.GetAttribute(Setting8));
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        // Copies the attributes into a new dictionary, so callers that edit the result don't
        // change the license.
        return new Dictionary<string, string>(license.AdditionalAttributes.GetAll());
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxRunningInstances(this License license)
    {
        // A missing or non-integer Setting6 reads as 0; Setting7 below follows the same rule.
        return int.TryParse(license.AdditionalAttributes.Get(Setting6), out var value) ? value : 0;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetTotalOrderExecutionLimit(this License license)
    {
        return int.TryParse(license.AdditionalAttributes.Get(Setting7), out var value) ? value : 0;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetTag(this License license)
    {
        return license.AdditionalAttributes.Get(Setting2) ?? "";
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetTag(this ILicenseBuilder builder)
    {
        return builder.GetAttribute(Setting2);
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder LicenseTag(this ILicenseBuilder builder, string tag)
    {
        return builder.WithAdditionalAttributes(attributes => attributes.Add(Setting2, tag));
    }

    public static string GetAttribute(this License license, string key)
    {
        return license.AdditionalAttributes.Get(key) ?? "";
    }
    
    public static string GetAttribute(this ILicenseBuilder builder, string key)
    {
        string value = null;
        // The value comes out through the local variable captured by the callback; if the callback
        // stores nothing, the null becomes "".
        builder.WithAdditionalAttributes(attributes => value = attributes.Get(key));
        return value ?? "";
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
    {
        return builder.WithAdditionalAttributes(attributes => attributes.Add(Setting8, licenseType.ToString()));
    }

    public static ILicenseBuilder WithMinVersion(this ILicenseBuilder builder, Version minVersion)
    {
        return builder.WithAdditionalAttributes(attributes => attributes.Add(Setting5, minVersion.ToString()));
    }

    public static ILicenseBuilder WithMaxRunningInstances(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(attributes => attributes.Add(Setting6, value.ToString()));
    }

    public static ILicenseBuilder WithTotalOrderExecutionLimit(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(attributes => attributes.Add(Setting7, value.ToString()));
    }

    public static ILicenseBuilder WithMaxUtilization(this ILicenseBuilder builder, int value)
    {
        // Uses the library's own maximum-utilization field rather than a Setting attribute.
        return builder.WithMaximumUtilization(value);
    }

    public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version version)
    {
        // Version.ToString writes only the components the Version has, e.g. new Version(1, 2)
        // writes "1.2", which GetVersion parses back unchanged.
        return builder.WithAdditionalAttributes(attributes => attributes.Add(Setting1, version.ToString()));
    }

    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset expirationDate)
    {
        // Fractions of a second are dropped: a time of 12:00:00.900 is stored as whole seconds and
        // reads back as 12:00:00.
        return builder.WithAdditionalAttributes(attributes => attributes.Add(Setting3, expirationDate.ToUnixTimeSeconds().ToString()));
    }
}
