/*
 * Reads and writes named attributes on Standard.Licensing licenses and license builders, and
 * starts validation chains that add a MaximumUsersValidator. The With* methods on ILicenseBuilder
 * store each value as a string under one of the ClaimKey names and return the builder, so calls
 * chain before the license is generated. The Get* methods read the same keys back from a finished
 * License, and the GetBuilder* methods read them from a builder not yet built. Integers and enum
 * values go in as decimal text and come back through Convert.ToInt32 or the typed Get<T> lookup.
 */
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Handlers;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    /// <summary>
    /// Starts the chain from license.Validation() and adds MaximumUsersValidator, passing the given
    /// hwid as its argument.
    /// </summary>
    public static IValidationChain WithLicenseAndKey(this IStartValidationChain chain, License license, string hwid)
    {
        return license.Validation().And<MaximumUsersValidator>(hwid);
    }

    /// <summary>
    /// Builds the same chain as WithLicenseAndKey but gives the validator the literal "*" in place
    /// of a hardware id.
    /// </summary>
    public static IValidationChain WithLicense(this IStartValidationChain chain, License license)
    {
        return license.Validation().And<MaximumUsersValidator>("*");
    }

    /// <summary>
    /// Attribute key names shared by the Get and With methods below; renaming one stops licenses
    /// issued under the old name from being read.
    /// </summary>
    public static readonly string ClaimKey1 = "Key";
    public static readonly string ClaimKey2 = "Mark";
    public static readonly string ClaimKey3 = "Signup";
    public static readonly string ClaimKey4 = "MarkVersion";
    public static readonly string ClaimKey5 = "MarkType";
    public static readonly string ClaimKey6 = "ValidFrom";
    public static readonly string ClaimKey7 = "MaximumUsers";
    public static readonly string ClaimKey8 = "MaximumStrictUsers";
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license)
    {
        return license.AdditionalAttributes.Get<Version>(ClaimKey4);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License license)
    {
        return license.AdditionalAttributes.Get<string>(ClaimKey2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        return license.AdditionalAttributes.Get<DateTimeOffset>(ClaimKey6);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this License license)
    {
        return license.AdditionalAttributes.Get<DateTimeOffset>(ClaimKey3);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license)
    {
        return license.AdditionalAttributes.Get<DateTimeOffset>(ClaimKey3);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        return license.AdditionalAttributes.Get<EyeLicenseType>(ClaimKey5);
    }

    /// <summary>
    /// GetBuilder* methods read from a builder before generation, using the same keys as the
    /// License readers.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
    {
        return license.AdditionalAttributes.Get<EyeLicenseType>(ClaimKey5);
    }
    
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        return license.AdditionalAttributes.Get();
    }

    /// <summary>
    /// Convert.ToInt32 turns a null value into 0 and throws FormatException on non-numeric text;
    /// WithQuantity(10) stores "10", which reads back as 10.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        return Convert.ToInt32(license.AdditionalAttributes.Get<string>(ClaimKey7));
    }

    /// <summary>
    /// Same parsing as GetQuantity, applied to the MaximumStrictUsers key that WithUserLimit
    /// writes.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetUserLimit(this License license)
    {
        return Convert.ToInt32(license.AdditionalAttributes.Get<string>(ClaimKey8));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductId(this License license)
    {
        return license.AdditionalAttributes.Get<string>(ClaimKey1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderProductId(this ILicenseBuilder license)
    {
        return license.AdditionalAttributes.Get<string>(ClaimKey1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithProductId(this ILicenseBuilder license, string key)
    {
        return license.WithAdditionalAttribute(ClaimKey1, key);
    }

    /// <summary>
    /// Generic lookup for keys without a typed helper; returns the stored text unchanged.
    /// </summary>
    public static string GetAttribute(this License license, string key)
    {
        return license.AdditionalAttributes.Get<string>(key);
    }

    public static string GetBuilderAttribute(this ILicenseBuilder license, string key)
    {
        return license.AdditionalAttributes.Get<string>(key);
    }

    /// <summary>
    /// Stores the enum's underlying integer as text, so a member with value 2 is written as "2";
    /// GetLicenseType reads the same key.
    /// </summary>
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType type)
    {
        return license.WithAdditionalAttribute(ClaimKey5, Convert.ToString((int) type));
    }
    
    /// <summary>
    /// Version.ToString() keeps only the components that were set, so new Version(1, 2) is stored
    /// as "1.2"; GetProductVersion reads this key back.
    /// </summary>
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version version)
    {
        return license.WithAdditionalAttribute(ClaimKey4, version.ToString());
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int limit)
    {
        return license.WithAdditionalAttribute(ClaimKey7, Convert.ToString(limit));
    }

    public static ILicenseBuilder WithUserLimit(this ILicenseBuilder license, int limit)
    {
        return license.WithAdditionalAttribute(ClaimKey8, Convert.ToString(limit));
    }

    /// <summary>
    /// Writes one number to both limit keys: WithLimit(5) stores "5" under MaximumUsers and
    /// MaximumStrictUsers, so GetQuantity and GetUserLimit both return 5.
    /// </summary>
    public static ILicenseBuilder WithLimit(this ILicenseBuilder license, int limit)
    {
        return license.WithQuantity(limit).WithUserLimit(limit);
    }

    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder license, Version version)
    {
        return license.WithAdditionalAttribute(ClaimKey6, Convert.ToString(DateTimeOffset.UtcNow));
    }

    /// <summary>
    /// Stores the date under ValidFrom, the key GetExpirationDate reads; Convert.ToString formats
    /// it with the current culture, so the stored text depends on the building machine's settings.
    /// </summary>
    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset dateTime)
    {
        return license.WithAdditionalAttribute(ClaimKey6, Convert.ToString(dateTime));
    }
}
