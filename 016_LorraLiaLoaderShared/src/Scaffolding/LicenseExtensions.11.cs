/*
 * Extends the licensing builder and License types so custom values such as product version,
 * licensee name, license type, instance counts and product id are stored as additional attributes.
 * Each With* builder method writes a value under a LicenseConstants key, and the matching Get*
 * method on License reads it back from the same key and parses it. The two Validate methods add
 * assertions to a validation chain, comparing claims against values read from the license. Because
 * the parsing getters run Version.Parse, Enum.Parse or Convert on the stored text, a malformed
 * value fails when it is read, not when it is written.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    public static readonly string Setting1;
    public static readonly string Setting2;
    public static readonly string Setting3;
    public static readonly string Setting4;
    public static readonly string Setting5;
    public static readonly string Setting6;
    public static readonly string Setting7;
    public static readonly string Setting8;

    public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain source, License license, string appName)
    {
        // GetProductVersion runs now, before Assert, so a missing or malformed stored version
        // throws while the chain is being built rather than during validation.
        var appVersionKey = LicenseConstants.GetAppVersionKey(appName);
        var requiredAppVersion = license.GetProductVersion();
        
        // The expected claim text is the license version rendered by Version.ToString, so for
        // example a stored "2.1" is compared as "2.1".
        return source.Assert(x => x.AssertClaim(appVersionKey, requiredAppVersion.ToString()), x => $"Cannot run the application of version {x}, license requires {requiredAppVersion}");
    }
    
    public static IValidationChain ValidateLicense(this IStartValidationChain source, License license)
    {
        // GetLicenseeName is evaluated again inside the message lambda, so the error text shows
        // the attribute value at the time the message is formatted.
        return source.Assert(x => x.AssertClaim(LicenseConstants.AppNameKey, license.GetLicenseeName()), x => $"Cannot run the application for '{x}', license was issued for '{license.GetLicenseeName()}'");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License source)
    {
        // Reads the OverlayVersionKey attribute that WithVersion writes, and Version.Parse throws
        // on null or badly formed text.
        return Version.Parse(source.AdditionalAttributes.Get(LicenseConstants.OverlayVersionKey));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License source)
    {
        return source.AdditionalAttributes.Get(LicenseConstants.AppNameKey);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder)
    {
        // Returns the same Not.ValidBefore value that WithExpirationDate assigns.
        return builder.Not.ValidBefore;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetValidFromDate(this License builder)
    {
        return builder.Not.ValidBefore;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License builder)
    {
        // Reads the Not.ValidAfter bound, whereas GetValidFromDate reads ValidBefore.
        return builder.Not.ValidAfter;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License source)
    {
        // Enum.Parse is case-sensitive here and throws on null or unknown names, and a name
        // written by WithLicenseType through type.ToString() parses back to the same value.
        return Enum.Parse<EyeLicenseType>(source.AdditionalAttributes.Get(LicenseConstants.LicenseTypeKey));
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder source)
    {
        return Enum.Parse<EyeLicenseType>(source.AdditionalAttributes.Get(LicenseConstants.LicenseTypeKey));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License source)
    {
        return source.AdditionalAttributes;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License source)
    {
        // Reads the key that WithQuantity writes, and Convert.ToInt32 turns a null string into 0
        // but throws FormatException on non-numeric text.
        return Convert.ToInt32(source.AdditionalAttributes.Get(LicenseConstants.MaxOverlayInstanceCountKey));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxActivations(this License source)
    {
        // Reads the OverlayInstanceCountKey attribute that WithMaxUsers writes, with the same
        // null-to-0 conversion rule as GetQuantity.
        return Convert.ToInt32(source.AdditionalAttributes.Get(LicenseConstants.OverlayInstanceCountKey));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductName(this License source)
    {
        // Reads the LicenseIdKey attribute that WithProductName writes.
        return source.AdditionalAttributes.Get(LicenseConstants.LicenseIdKey);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderProductName(this ILicenseBuilder source)
    {
        return source.AdditionalAttributes.Get(LicenseConstants.LicenseIdKey);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithProductName(this ILicenseBuilder source, string id)
    {
        // Each With* method passes a dictionary holding only its own key to
        // WithAdditionalAttributes, and then returns the builder so calls can be chained.
        return source.WithAdditionalAttributes(new Dictionary<string, string>
            { { LicenseConstants.LicenseIdKey, id } });
    }

    public static string GetAttribute(this License source, string keyName)
    {
        // The key is derived through GetAppVersionKey, the same derivation ValidateLicenseWithKey
        // applies to an app name.
        return source.AdditionalAttributes.Get(LicenseConstants.GetAppVersionKey(keyName));
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder source, EyeLicenseType type)
    {
        return source.WithAdditionalAttributes(new Dictionary<string, string>{{ LicenseConstants.LicenseTypeKey, type.ToString() }});
    }

    public static ILicenseBuilder WithVersion(this ILicenseBuilder source, Version version)
    {
        return source.WithAdditionalAttributes(new Dictionary<string, string>{{ LicenseConstants.OverlayVersionKey, version.ToString() }});
    }

    public static ILicenseBuilder WithQuantity(this ILicenseBuilder source, int maxCount)
    {
        return source.WithAdditionalAttributes(new Dictionary<string, string>{{LicenseConstants.MaxOverlayInstanceCountKey, maxCount.ToString()}});
    }
    
    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder source, int currentCount)
    {
        return source.WithAdditionalAttributes(new Dictionary<string, string>{{LicenseConstants.OverlayInstanceCountKey, currentCount.ToString()}});
    }
    
    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder source, DateTimeOffset notBefore)
    {
        // Changes the builder in place and returns the same instance, and the notBefore argument
        // becomes Not.ValidBefore.
        source.Not.ValidBefore = notBefore;
        return source;
    }
}
