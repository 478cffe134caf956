/*
 * Reads and writes custom attributes on Standard.Licensing licenses, keyed by seven static string
 * fields plus the literal keys "Generated" and "Expiration". Each builder helper adds a one-entry
 * dictionary through WithAdditionalAttributes. Each getter reads a key back, parsing numbers,
 * dates or the license type enum. The two validation helpers each add one check to a
 * Standard.Licensing validation chain.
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
    /// Attribute keys used by both the getters and the builder helpers; a value is read back only
    /// through a getter that uses the same key it was written with.
    /// </summary>
    public static readonly string LicenseDataField1;
    public static readonly string LicenseDataField2;
    public static readonly string LicenseDataField3;
    public static readonly string LicenseDataField4;
    public static readonly string LicenseDataField5;
    public static readonly string LicenseDataField6;
    public static readonly string LicenseDataField7;

    /// <summary>
    /// Adds a signature check using decryptionKey as the key text; further checks can be chained on
    /// the returned chain.
    /// </summary>
    public static IValidationChain ValidateWithKey(this IStartValidationChain validator, License license, string decryptionKey)
    {
        return validator.Signature(decryptionKey);
    }

    /// <summary>
    /// Adds an expiration-date check as the only step.
    /// </summary>
    public static IValidationChain ValidateLicense(this IStartValidationChain validator, License license)
    {
        return validator.ExpirationDate();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License license) => license.AdditionalAttributes.Get(LicenseDataField1);
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeEmail(this License license) => license.AdditionalAttributes.Get(LicenseDataField2);

    /// <summary>
    /// An absent "Generated" attribute gives MinValue, which sorts before any real date; a present
    /// but malformed value makes Parse throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetActivationDate(this License license) => license.AdditionalAttributes.GetAll().TryGetValue("Generated", out var generated)
        ? DateTimeOffset.Parse(generated)
        : DateTimeOffset.MinValue;

    /// <summary>
    /// Reads the value WithExpiration wrote in yyyy-MM-dd form, which Parse turns into midnight at
    /// the local offset; an absent key gives MaxValue, so the license is treated as never expiring.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpiration(this License license) => license.AdditionalAttributes.GetAll().TryGetValue(nameof(License.Expiration), out var expiration)
        ? DateTimeOffset.Parse(expiration)
        : DateTimeOffset.MaxValue;

    /// <summary>
    /// Reads the key WithLicenseType writes; an absent key gives Unknown, while a name that is not
    /// an EyeLicenseType member makes Enum.Parse throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license) => license.AdditionalAttributes.GetAll().TryGetValue(LicenseDataField2, out var licenseType) ? Enum.Parse<EyeLicenseType>(licenseType) : EyeLicenseType.Unknown;

    /// <summary>
    /// Copies the attributes into a new dictionary, so later changes to the license's attributes do
    /// not show in the returned one.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) => new Dictionary<string, string>(license.AdditionalAttributes.GetAll());

    /// <summary>
    /// int.Parse throws on a value that is not a whole number; WithQuantity writes the value with
    /// int.ToString.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license) => int.Parse(license.AdditionalAttributes.Get(LicenseDataField6));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetProductCode(this License license) => int.Parse(license.AdditionalAttributes.Get(LicenseDataField7));

    public static string GetFeatureValue(this License license, string propertyKey) => license.AdditionalAttributes.Get(propertyKey);

    /// <summary>
    /// Each With helper adds its own one-entry dictionary, so several can be chained on one
    /// builder, each adding a distinct key.
    /// </summary>
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder licenseBuilder, EyeLicenseType value) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseDataField2, value.ToString() } });

    /// <summary>
    /// App version and product version are written under separate keys, both in Version.ToString
    /// form such as "1.2.3".
    /// </summary>
    public static ILicenseBuilder WithAppVersion(this ILicenseBuilder licenseBuilder, Version version) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseDataField5, version.ToString() } });

    public static ILicenseBuilder WithQuantity(this ILicenseBuilder licenseBuilder, int value) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseDataField6, value.ToString() } });

    public static ILicenseBuilder WithProductCode(this ILicenseBuilder licenseBuilder, int value) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseDataField7, value.ToString() } });

    public static ILicenseBuilder WithMaxSeats(this ILicenseBuilder licenseBuilder, int value) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseDataField3, value.ToString() } });

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder licenseBuilder, Version version) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseDataField4, version.ToString() } });

    /// <summary>
    /// WithFeature and WithAttribute add the same kind of entry; GetFeatureValue reads such a key
    /// back.
    /// </summary>
    public static ILicenseBuilder WithFeature(this ILicenseBuilder licenseBuilder, string key, string value) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { key, value } });

    public static ILicenseBuilder WithAttribute(this ILicenseBuilder licenseBuilder, string key, string value) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { key, value } });

    /// <summary>
    /// Only the date part is stored, so the time of day and offset are dropped; GetExpiration reads
    /// it back as midnight.
    /// </summary>
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder licenseBuilder, DateTimeOffset value) => licenseBuilder.WithAdditionalAttributes(new Dictionary<string, string> { { nameof(License.Expiration), value.ToString("yyyy-MM-dd") } });
}
