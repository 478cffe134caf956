namespace LorraLia.Loader.Shared.Scaffolding;

using System;
using System.Runtime.CompilerServices;
using Standard.Licensing;
using Standard.Licensing.Validation;
using EyeLicenseType = Api.EyeLicenseType;

public static partial class LicenseExtensions
{
    public static readonly string ConfigKey1 = "Capabilities";

    public static readonly string ConfigKey2 = "UserId";
    public static readonly string ConfigKey3 = "User";

    public static readonly string ConfigKey4 = "LicensePropertyName";
    public static readonly string ConfigKey5 = "GroupPropertyName";

    public static readonly string ConfigKey6 = "HwidPropertyName";

    public static readonly string ConfigKey7 = "ClaimsPropertyName";
    public static readonly string ConfigKey8 = "ClaimDataTypesPropertyName";

    public static IValidationChain ValidateWithKey(this IStartValidationChain builder, License license, string hwid)
    {
        return builder;
    }
    
    public static IValidationChain ValidateLicense(this IStartValidationChain builder, License license)
    {
        return builder;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license)
    {
        // Falls back to 1.4.0 through the factory when the attribute is missing or fails
        // Version.TryParse.
        return license.AdditionalAttributes.Get(MinimalLorraLiaVersionPropertyName, () => new Version(1, 4, 0), Version.TryParse);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductName(this License license)
    {
        return license.AdditionalAttributes.Get(ConfigKey2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        return license.Expiration;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this ILicenseBuilder license)
    {
        // A builder with no expiry reports DateTimeOffset.MaxValue, so date comparisons treat it
        // as never expiring.
        return license.ExpireDate() ?? DateTimeOffset.MaxValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // Enum.TryParse here is case-sensitive and also accepts numeric text. The fallback is
        // Regular.
        return license.AdditionalAttributes.Get(LicenseTypePropertyName, () => EyeLicenseType.Regular, (string value, out EyeLicenseType parsed) => Enum.TryParse(value, out parsed));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this ILicenseBuilder license)
    {
        return license.AdditionalAttributes().Get(LicenseTypePropertyName, () => EyeLicenseType.Regular, (string value, out EyeLicenseType parsed) => Enum.TryParse(value, out parsed));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxUsers(this License license)
    {
        // Falls back to 3 when the attribute is missing or is not an integer.
        return license.AdditionalAttributes.Get(ClaimsMaxProduceCount, () => 3, int.TryParse);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxDevices(this License license)
    {
        // Falls back to ushort.MaxValue, which is 65535, stored in an int.
        return license.AdditionalAttributes.Get(MaxLoaderLaunchesPropertyName, () => ushort.MaxValue, int.TryParse);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License license)
    {
        return license.AdditionalAttributes.Get(ConfigKey3);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this ILicenseBuilder license)
    {
        return license.AdditionalAttributes().Get(ConfigKey3);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder license, string userId)
    {
        return license.AdditionalAttributes().WithAdditionalAttribute(ConfigKey2, userId);
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType licenseType)
    {
        return license.AdditionalAttributes().WithAdditionalAttribute(LicenseTypePropertyName, licenseType.ToString());
    }

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version minLorraLiaVersion)
    {
        // Stored as Version.ToString text, which GetProductVersion reads back with
        // Version.TryParse.
        return license.AdditionalAttributes().WithAdditionalAttribute(MinimalLorraLiaVersionPropertyName, minLorraLiaVersion.ToString());
    }

    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder license, int maxLoaderLaunches)
    {
        return license.AdditionalAttributes().WithAdditionalAttribute(MaxLoaderLaunchesPropertyName, maxLoaderLaunches.ToString());
    }

    public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder license, int maxClaimsCount)
    {
        return license.AdditionalAttributes().WithAdditionalAttribute(ClaimsMaxProduceCount, maxClaimsCount.ToString());
    }

    public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int maxLoaderProposes)
    {
        return license.AdditionalAttributes().WithAdditionalAttribute(MaxProducesPropertyName, maxLoaderProposes.ToString());
    }
    
    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset issueDate)
    {
        // DateTimeOffset.ToString() formats with the current culture, so the stored text differs
        // between machines with different culture settings.
        return license.AdditionalAttributes().WithAdditionalAttribute(LicenseIssueDatePropertyName, issueDate.ToString());
    }
}
