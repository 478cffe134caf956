/*
 * Reads and writes custom attributes on Standard.Licensing licenses under a fixed set of attribute
 * names, and adds two checks to a validation chain. The builder extensions store each value as a
 * string under one of those names, and the getters read the same attribute table back and parse
 * the text. The instance-id check goes through GetAdditionalAttribute. The store-product getter
 * parses a newline-separated list of pipe-delimited pairs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    /// <summary>
    /// Attribute names shared by builders and getters: a getter finds a value only if it reads the
    /// exact name that was written.
    /// </summary>
    public static readonly string ConfigKey1 = "Username";
    public static readonly string ConfigKey2 = "Custom_ClientVersion";
    public static readonly string ConfigKey3 = "Custom_LicenseType";
    public static readonly string ConfigKey4 = "Custom_StoreProducts";
    public static readonly string ConfigKey5 = "Custom_Version";
    public static readonly string ConfigKey6 = "Custom_ApplicationInstanceId";
    public static readonly string ConfigKey7 = "Custom_Min_ClientVersion";
    
    public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain chain, License license, string applicationInstanceId)
    {
        // Reads the instance-id attribute of the license being validated, or null when it is
        // absent. It compares that value to applicationInstanceId with invariant-culture rules, so
        // a missing attribute fails unless applicationInstanceId is null too.
        return chain.AssertThat(x => string.Equals(x.GetAdditionalAttribute(null), applicationInstanceId, StringComparison.InvariantCulture), new GeneralValidationFailure
        {
            Message = "Incorrect Application Instance Id",
            HowToResolve = "Please, contact support"
        });
    }

    public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
    {
        // Fails the chain with a support message for any license that IsTrial reports as a trial.
        return chain.AssertThat(x => !x.IsTrial(), new GeneralValidationFailure
        {
            Message = "Account is a trial one",
            HowToResolve = "Please, contact support"
        });
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Pure]
    public static string GetLicenseeName(this License license)
    {
        return license.AdditionalAttributes.Get(ConfigKey1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Pure]
    public static string GetLicenseKey(this License license)
    {
        // The key comes from the customer name rather than from an additional attribute.
        return license.Customer.Name;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Pure]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        return license.Expiration;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Pure]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // Enum.Parse is case-sensitive here and throws when the stored text is neither an
        // EyeLicenseType member name nor a number.
        return Enum.Parse<EyeLicenseType>(license.AdditionalAttributes.Get(ConfigKey3));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Pure]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        // A missing store-products attribute leaves an empty string, which splits into no lines.
        var value = string.Empty;    
        if (license.AdditionalAttributes.GetAll().TryGetValue(ConfigKey4, out var storeProductsRaw))
        {
            value = storeProductsRaw;
        }

        // Each line is split on '|' and only the first two fields are used, so "A|1|x" maps A to
        // 1. A line with no '|' throws IndexOutOfRangeException.
        return value
            .Split(Constants.EnvironmentNewLineChar, StringSplitOptions.RemoveEmptyEntries)
            .ToStrict(x => x.Split('|')[0], x => x.Split('|')[1]);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Pure]
    public static int GetQuantity(this License license)
    {
        // int.Parse uses the current culture and throws FormatException on non-numeric text.
        return int.Parse(license.AdditionalAttributes.Get(ConfigKey2));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Pure]
    public static int GetMaxUsers(this License license)
    {
        return int.Parse(license.AdditionalAttributes.Get(ConfigKey5));
    }

    [Pure]
    public static string GetAdditionalAttribute(this License license, string defaultValue)
    {
        // TryGetValue lets an absent instance-id attribute fall back to defaultValue.
        return license.AdditionalAttributes.GetAll().TryGetValue(ConfigKey6, out var value) ? value : defaultValue;
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value)
    {
        // Stores the enum member name, the form GetLicenseType parses back.
        return builder.WithAdditionalAttributes(x => x.Add(ConfigKey3, value.ToString()));
    }
    
    public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(ConfigKey5, value.ToString()));
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(ConfigKey2, value.ToString()));
    }
    
    public static ILicenseBuilder WithTrialDays(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(ConfigKey7, value.ToString()));
    }
    
    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(ConfigKey7, value.ToString()));
    }
    
    public static ILicenseBuilder WithAdditionalAttribute(this ILicenseBuilder builder, string key, string value)
    {
        // The key gets a prefix, so key "Theme" is stored as "Custom_Version.Theme".
        return builder.WithAdditionalAttributes(x => x.Add($"{ConfigKey5}.{key}", value));
    }
    
    public static ILicenseBuilder WithMetadata(this ILicenseBuilder builder, string key, string value)
    {
        // The key gets a prefix, so key "Theme" is stored as "Custom_ClientVersion.Theme".
        return builder.WithAdditionalAttributes(x => x.Add($"{ConfigKey2}.{key}", value));
    }
    
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset value)
    {
        // value.Date keeps only the calendar date, dropping the time of day and the offset, so a
        // value at 15:30 expires at midnight of that same day.
        return builder.ExpiresAt(value.Date);
    }
}
