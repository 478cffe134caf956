/*
 * Extension helpers over Standard.Licensing build license validation chains, read customer, expiry
 * and custom attributes from a License, and add attributes to an ILicenseBuilder. The attribute
 * readers go through GetAdditionalData, which copies the license's additional attributes into a
 * new dictionary on each call. The license type is stored as the enum member name under the key
 * "EyeLicenseType". WithLicenseType writes it, and GetLicenseType and GetProductMatrix parse it
 * back.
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
    public static readonly string ProductNameKey;

    public static readonly string ProductVersionKey;

    public static readonly string CustomerNameKey;

    public static readonly string CustomerEmailKey;

    public static readonly string ExpirationDateKey;
    
    public static readonly string LicenseTypeKey;

    public static readonly string FeaturesKey;

    /// <summary>
    /// Checks the expiry date first, then the signature against publicKey; the caller still has to
    /// finish the returned chain.
    /// </summary>
    public static IValidationChain ValidateWithKey(this IStartValidationChain chain, License license, string publicKey)
    {
        return chain.ExpirationDate().And()
           .Signature(publicKey);
    }

    /// <summary>
    /// Checks only the expiration date, without the signature step that ValidateWithKey adds.
    /// </summary>
    public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
    {
        return chain.ExpirationDate();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this License license)
    {
        return license.Customer.Name;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerEmail(this License license)
    {
        return license.Customer.Email;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpiration(this License license)
    {
        return license.Expiration;
    }
        
    /// <summary>
    /// Returns the same value as GetExpiration.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetValidUntil(this License license)
    {
        return license.Expiration;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // A missing attribute gives null, and Enum.Parse then throws ArgumentNullException; a name
        // that is not a member throws ArgumentException. Enum.Parse also accepts a numeric string
        // such as "2".
        var licenseType = license.GetAdditionalData().GetValueOrDefault(nameof(EyeLicenseType));
        var result = Enum.Parse<EyeLicenseType>(licenseType);
        return result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalData(this License license)
    {
        return license.AdditionalAttributes.GetAll().ToDictionary(x => x.Key, x => x.Value);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetProductMatrix(this License license)
    {
        // Reads the same EyeLicenseType attribute but parses it as EyeLicenseProductMatrix, so the
        // stored name must also be a member of that enum. The result is that member's number, not
        // the license type's.
        var licenseType = license.GetAdditionalData().GetValueOrDefault(nameof(EyeLicenseType));
        var result = Enum.Parse<EyeLicenseProductMatrix>(licenseType);
        return (int)result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetLicenseTypeId(this License license)
    {
        return (int)license.GetLicenseType();
    }

    public static string GetAttribute(this License license, string key)
    {
        // TryGetValue leaves attr null when the key is absent, so a missing attribute returns null
        // instead of throwing.
        license.GetAdditionalData()!.TryGetValue(key, out var attr);
        return attr;
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            [nameof(EyeLicenseType)] = licenseType.ToString()
        });
    }
    
    public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version version)
    {
        // WithVersion and WithProductVersion both write the "version" key.
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            ["version"] = version.ToString(),
        });
    }

    public static ILicenseBuilder WithMinorVersionFrom(this ILicenseBuilder builder, int minorVersionFrom)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            ["MinorVersionFrom"] = minorVersionFrom.ToString(),
        });
    }
    
    public static ILicenseBuilder WithMinorVersionTo(this ILicenseBuilder builder, int minorVersionTo)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            ["MinorVersionTo"] = minorVersionTo.ToString(),
        });
    }
    
    public static ILicenseBuilder WithBuildNumber(this ILicenseBuilder builder, int buildNumber)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            ["BuildNumber"] = buildNumber.ToString(),
        });
    }

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            ["version"] = version.ToString(),
        });
    }
    
    public static ILicenseBuilder WithAttribute(this ILicenseBuilder builder, string key, string value)
    {
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            [key] = value,
        });
    }
    
    public static ILicenseBuilder WithCustomer(this ILicenseBuilder builder, string email, string name)
    {
        // The parameters arrive as email then name, but LicensedTo takes name then email, so the
        // order is swapped here.
        return builder.LicensedTo(name, email);
    }

    public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset expiration)
    {
        // Only the instant is kept: UtcDateTime drops the offset, so 10:00 at +02:00 is stored as
        // 08:00 UTC.
        return builder.ExpiresAt(expiration.UtcDateTime);
    }
}
