/*
 * Reads and writes custom values kept as string pairs in a license's additional attributes, for
 * built License objects and for ILicenseBuilder instances, and adds two assertions to a validation
 * chain. Each With* method stores a value under one of the ValidationKeyPart keys, and a Get*
 * method reads that key back and parses it. Missing values fall back to null, -1,
 * EyeLicenseType.Unknown or ActivationDate; a version or type that is present but unparsable
 * throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static partial class LicenseExtensions
{
    /// <summary>
    /// The getters and builder methods pair by key, not by the names they expose; for example,
    /// GetQuantity reads "majorversion".
    /// </summary>
    public static readonly string ValidationKeyPart1 = "beforedate";
    public static readonly string ValidationKeyPart2 = "expirydate";
    public static readonly string ValidationKeyPart3 = "licenseissuedate";
    public static readonly string ValidationKeyPart4 = "purchasedby";
    public static readonly string ValidationKeyPart5 = "majorversion";
    public static readonly string ValidationKeyPart6 = "licensetype";
    public static readonly string ValidationKeyPart7 = "licenseversion";
    public static readonly string ValidationKeyPart8 = "minorversion";
        
    /// <summary>
    /// The predicate tests the license under validation against hwid, but the failure is built from
    /// the license argument, so both should be the same license.
    /// </summary>
    public static IValidationChain AssertLicenseWithKey(this IStartValidationChain chain, License license, string hwid)
    {
        return chain.AssertThat(x => x.GetCustomerName() == hwid, new HwidValidationFailure(license.GetCustomerName(), hwid));;
    }
    
    /// <summary>
    /// Passes when the type from GetLicenseType differs from the single combined value Version |
    /// VersionRange; the failure carries the product version and the usage limit twice.
    /// </summary>
    public static IValidationChain AssertLicense(this IStartValidationChain chain, License license)
    {
        return chain.AssertThat(x => x.GetLicenseType() is not 
            (EyeLicenseType.Version | EyeLicenseType.VersionRange), new AppVersionValidationFailure(license.GetProductVersion(), license.GetUsageLimit(), license.GetUsageLimit()));;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version? GetProductVersion(this License license)
    {
        // An absent attribute gives null, "1.2.3" parses to Version 1.2.3, and text that
        // Version.TryParse rejects throws InvalidOperationException.
        return license.GetAttribute(ValidationKeyPart7) is { } violation ? Version.TryParse(violation, out var version) ? version : throw new InvalidOperationException() : null;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string? GetCustomerName(this License license)
    {
        // Reads the literal "hwid" attribute, not a ValidationKeyPart key, and returns null when
        // it is absent.
        return license.GetAttribute("hwid");
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        // Falls back to ActivationDate when "licenseissuedate" has no value; WithExpirationDate
        // writes that key.
        return license.GetDateTimeValue(ValidationKeyPart3) ?? license.ActivationDate;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetActivationDate(this License license)
    {
        return license.GetDateTimeValue(ValidationKeyPart1) ?? license.ActivationDate;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license)
    {
        // Unlike GetExpirationDate, a missing value throws ArgumentNullException naming
        // ValidationKeyPart3 instead of falling back.
        return license.GetDateTimeValue(ValidationKeyPart3) ?? throw new ArgumentNullException(nameof(ValidationKeyPart3));
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // Parsing ignores case, so "version" matches EyeLicenseType.Version. An absent key yields
        // Unknown, and text that Enum.TryParse rejects throws.
        return license.GetAttribute(ValidationKeyPart6) is { } licenseType ? Enum.TryParse(licenseType, true, out EyeLicenseType type) ? type : throw new InvalidOperationException() : EyeLicenseType.Unknown;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
    {
        return license.GetBuilderAttribute(ValidationKeyPart6) is { } licenseType ? Enum.TryParse(licenseType, true, out EyeLicenseType type) ? type : throw new InvalidOperationException() : EyeLicenseType.Unknown;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        return license.AdditionalAttributes.Dictionary;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        // Reads "majorversion" as an int; -1 means the attribute is absent.
        return license.GetIntValue(ValidationKeyPart5) ?? -1;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetUsageLimit(this License license)
    {
        return license.GetIntValue(ValidationKeyPart8) ?? -1;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductId(this License license)
    {
        // Reads "purchasedby" and gives null when it is missing, despite the non-nullable return
        // type.
        return license.GetAttribute(ValidationKeyPart4);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderProductId(this ILicenseBuilder license)
    {
        return license.GetBuilderAttribute(ValidationKeyPart4);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder builder, string value)
    {
        return builder.WithAdditionalAttribute(ValidationKeyPart4, value);
    }
        
    public static string GetAttribute(this License license, string value)
    {
        // Returns null instead of throwing when the key is absent; the string readers above build
        // on this.
        return license.AdditionalAttributes.Dictionary.TryGetValue(value, out var result) ? result : null;
    }
        
    public static string GetBuilderAttribute(this ILicenseBuilder builder, string valueName)
    {
        // Looks in the builder's own attribute dictionary and returns null when the key is absent.
        return builder.AdditionalAttributes.TryGetValue(valueName, out var result) ? result : null;
    }
        
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value)
    {
        // Writes the enum name, such as "Version", which the type readers parse back.
        return builder.WithAdditionalAttribute(ValidationKeyPart6, value.ToString());
    }
        
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value)
    {
        return builder.WithAdditionalAttribute(ValidationKeyPart7, value.ToString());
    }
        
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
    {
        // Writes the same "majorversion" key as WithClientVersion.
        return builder.WithAdditionalAttribute(ValidationKeyPart5, value.ToString());
    }
        
    public static ILicenseBuilder WithUsageLimit(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttribute(ValidationKeyPart8, value.ToString());
    }
        
    public static ILicenseBuilder WithClientVersion(this ILicenseBuilder builder, Version value)
    {
        // Stores version text under "majorversion", the key GetQuantity reads as an int.
        return builder.WithAdditionalAttribute(ValidationKeyPart5, value.ToString());
    }
        
    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset value)
    {
        // Stores the date as UTC Windows file time, a count of 100-nanosecond ticks since 1601,
        // written as decimal text.
        return builder.WithAdditionalAttribute(ValidationKeyPart3, value.ToFileTimeUtc().ToString());
    }
}
