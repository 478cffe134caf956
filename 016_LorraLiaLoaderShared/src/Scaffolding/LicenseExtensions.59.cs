using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using TordaLor;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Reads and writes license features and builds the validation chain used when checking a license.
/// </summary>
public static class LicenseExtensions
{
    public static readonly string LicenseSetting1;
    public static readonly string LicenseSetting2;
    public static readonly string LicenseSetting3;
    public static readonly string LicenseSetting4;
    public static readonly string LicenseSetting5;
    public static readonly string LicenseSetting6;
    public static readonly string LicenseSetting7;

    /// <summary>
    /// Order matters: the null check comes first so a license that failed to parse reports that
    /// failure before expiration and signature are checked.
    /// </summary>
    public static IValidationChain AssertWithPublicKey(this IStartValidationChain validator, License license, string publicKey)
    {
        return validator
               .AssertLicenseValid(license)
               .And()
               .ExpirationDate()
               .And()
               .Signature(publicKey);
    }
    
    public static IValidationChain AssertLicenseValid(this IStartValidationChain validator, License license)
    {
        return validator
            .AssertThat(_ => license != null, new GeneralValidationFailure { Message = "License failed to parse" });
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License license)
    {
        // A missing feature throws LicenseException instead of returning null.
        return license.ProductFeatures.Get(LicenseSetting2) ?? throw new LicenseException("License does not contain required feature: " + LicenseSetting2);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseKey(this License license)
    {
        return license.ProductFeatures.Get(LicenseSetting1) ?? throw new LicenseException("License does not contain required feature: " + LicenseSetting1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        // The feature read by LicenseSetting4 wins; LicenseSetting5 is read only when the first is
        // null or empty, and the exception names only LicenseSetting4.
        var expiresAt = license.ProductFeatures.Get(LicenseSetting4);
        if (!string.IsNullOrEmpty(expiresAt))
            return TimeModel.Parse(expiresAt);
        
        var expiresAt2 = license.ProductFeatures.Get(LicenseSetting5);
        if (!string.IsNullOrEmpty(expiresAt2))
            return TimeModel.Parse(expiresAt2);
        
        throw new LicenseException("License does not contain required feature: " + LicenseSetting4);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this License license)
    {
        // Derived, not stored: for example, an expiration of 2 years and a day from a given day
        // gives that day plus one day, since 365 * 2 = 730 days is subtracted with no leap-day
        // adjustment.
        return license.Expiration - TimeSpan.FromDays(365 * 2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        return EyeLicenseType.Parse(license.GetLicenseKey());
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        // Keys are compared ignoring case; when features differ only by case, the one enumerated
        // last wins.
        var result = new Dictionary<string, string>(
            StringComparer.OrdinalIgnoreCase
        );
        foreach (var feature in license.ProductFeatures.GetAll())
            result[feature.Key] = feature.Value;
        return result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        var rawValue = license.ProductFeatures.Get(LicenseSetting6);
        // A missing or non-numeric value counts as a quantity of 1.
        return int.TryParse(rawValue, out var value) ? value : 1;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetActivationCount(this License license)
    {
        var rawValue = license.ProductFeatures.Get(LicenseSetting7);
        // A missing or non-numeric value counts as 0 activations.
        return int.TryParse(rawValue, out var value) ? value : 0;
    }
    
    public static string GetFeatureValue(this License license, string featureName)
    {
        return license.ProductFeatures.Get(featureName);
    }
    
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
    {
        return builder.WithFeature("LicenseType", licenseType.Name);
    }
    
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version exactLoaderVersion)
    {
        return builder.WithFeature("ExactLoaderVersion", exactLoaderVersion.ToString());
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int quantity)
    {
        // Written with the current culture's integer format, while GetQuantity parses it back with
        // int.TryParse.
        return builder.WithFeature(LicenseSetting6, quantity.ToString());
    }
    
    public static ILicenseBuilder WithUserLimit(this ILicenseBuilder builder, int userLimit)
    {
        // Stored under the same feature that GetActivationCount reads.
        return builder.WithFeature(LicenseSetting7, userLimit.ToString());
    }
    
    public static ILicenseBuilder WithTrialDays(this ILicenseBuilder builder, int trialDays)
    {
        // Measured from the moment of building, in UTC; a negative trialDays gives an already
        // expired license.
        return builder.WithExpiration(DateTimeOffset.UtcNow.AddDays(trialDays));
    }
    
    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version maxLoaderVersion)
    {
        // Writes to LicenseSetting2, the same feature GetLicenseeName reads.
        return builder.WithFeature(LicenseSetting2, maxLoaderVersion.ToString());
    }

    public static ILicenseBuilder WithFeature(this ILicenseBuilder builder, string featureName, string featureValue)
    {
        return builder.WithProductFeatures(features => features.Add(featureName, featureValue));
    }
    
    public static ILicenseBuilder WithAdditionalAttribute(this ILicenseBuilder builder, string attributeName, string attributeValue)
    {
        return builder.WithAdditionalAttributes(attributes => attributes.Add(attributeName, attributeValue));
    }
    
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset expiresAt)
    {
        // Stored as a round-trip ("o") UTC timestamp, the form GetExpirationDate reads back from
        // LicenseSetting4.
        return builder.WithFeature(LicenseSetting4, expiresAt.ToUniversalTime().ToString("o"));
    }
}
