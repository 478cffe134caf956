/*
 * Extends Standard.Licensing in three ways: a validation step that checks the license signature
 * against a public key, getters that pull typed values out of a License, and builder helpers that
 * write those values under the same keys. Getters and builders pair up by key, so a value stored
 * by a With method is read back by the matching Get method. Version and license type live in
 * product features, while the machine counts live in additional attributes.
 */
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
    public static readonly string LicenseClaimName1;
    public static readonly string LicenseClaimName2;
    public static readonly string LicenseClaimName3;
    public static readonly string LicenseClaimName4;
    public static readonly string LicenseClaimName5;
    public static readonly string LicenseClaimName6;
    public static readonly string LicenseClaimName7;
    public static readonly string LicenseClaimName8;

    /// <summary>
    /// Appends a signature check, verified against the given public key text, to the validation
    /// chain and returns the chain for further steps.
    /// </summary>
    public static IValidationChain VerifyIntegrity(this IStartValidationChain chain, License license, string licenseServerPublicKeyText)
    {
        return chain
            .Signature(licenseServerPublicKeyText);
    }

    /// <summary>
    /// Uses the public key in Constants.LicensePublicKeyText, so callers only supply the chain and
    /// license.
    /// </summary>
    public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
    {
        return chain
            .VerifyIntegrity(license, Constants.LicensePublicKeyText);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetVersion(this License license) => Version.Parse(license.ProductFeatures.Get(LicenseServerConstants.LicenseFeatures.ProductVersion));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductName(this License license) => license.ProductFeatures.Get(LicenseServerConstants.LicenseFeatures.ProductNameFeature);
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license) => license.Expiration;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license) => Enum.TryParse(license.ProductFeatures.Get(LicenseServerConstants.LicenseFeatures.LicenseType), true, out EyeLicenseType licenseType) ? licenseType : EyeLicenseType.Paid;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalData(this License license) => license.ProductFeatures.GetAll().ToDictionary(x => x.Key, x => x.Value);
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxMachines(this License license) => int.Parse(license.AdditionalAttributes.Get(LicenseServerConstants.LicenseFeatures.MachinesLimit));
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMachinesUsed(this License license) => int.Parse(license.AdditionalAttributes.Get(LicenseServerConstants.LicenseFeatures.MachinesUsed));

    /// <summary>
    /// Each With helper passes a one-entry dictionary; here the stored value is the enum name, so
    /// Paid becomes "Paid", which GetLicenseType parses back.
    /// </summary>
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder licenseBuilder, EyeLicenseType licenseType) => licenseBuilder.WithProductFeatures(new Dictionary<string, string>
    {
        [LicenseServerConstants.LicenseFeatures.LicenseType] = licenseType.ToString()
    });

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder licenseBuilder, Version version) => licenseBuilder.WithProductFeatures(new Dictionary<string, string>
    {
        [LicenseServerConstants.LicenseFeatures.ProductVersion] = version.ToString()
    });
    
    /// <summary>
    /// The limit is stored as decimal text, so 3 becomes "3", which GetMaxMachines reads back with
    /// int.Parse.
    /// </summary>
    public static ILicenseBuilder WithMachinesLimit(this ILicenseBuilder licenseBuilder, int machinesLimit) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string>
    {
        [LicenseServerConstants.LicenseFeatures.MachinesLimit] = $"{machinesLimit}"
    });
    
    public static ILicenseBuilder WithMachinesUsed(this ILicenseBuilder licenseBuilder, int machinesUsedCount) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string>
    {
        [LicenseServerConstants.LicenseFeatures.MachinesUsed] = $"{machinesUsedCount}"
    });

    /// <summary>
    /// Writes the same ProductVersion feature, in the same string form, as WithProductVersion.
    /// </summary>
    public static ILicenseBuilder WithProductVersion2(this ILicenseBuilder licenseBuilder, Version version) => licenseBuilder.WithProductFeatures(new Dictionary<string, string>
    {
        [LicenseServerConstants.LicenseFeatures.ProductVersion] = version.ToString()
    });
    
    /// <summary>
    /// Converts to UTC before ExpiresAt, so 10:00 at +02:00 is stored as 08:00 UTC.
    /// </summary>
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder licenseBuilder, DateTimeOffset dateTime) => licenseBuilder.ExpiresAt(dateTime.UtcDateTime);
}
