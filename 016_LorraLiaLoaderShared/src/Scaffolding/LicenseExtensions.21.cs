/*
 * Writes and reads typed attributes on Standard.Licensing builders and licenses under the
 * LicenseClaimKey constants, and adds two validation-chain steps that defer signature and validity
 * checks into lambdas. Writers call WithAdditionalAttribute and readers call GetAttributeValue or
 * GetBuilderAttributeValue with a key. A value can only be read back through a method that uses
 * the same key and type as the one that wrote it.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using TordaLor;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static partial class LicenseExtensions
{
    /// <summary>
    /// nameof gives the literal "EyeLicenseType", so renaming that type changes the stored key, and
    /// licenses written before the rename would not match it.
    /// </summary>
    public static readonly string LicenseClaimKey1 = nameof(EyeLicenseType);
    public static readonly string LicenseClaimKey2 = "ServerVersion";
    public static readonly string LicenseClaimKey3 = "LicenseEmail";
    public static readonly string LicenseClaimKey4 = "TotalSeatsCount";
    public static readonly string LicenseClaimKey5 = "UsedSeatsCount";
    public static readonly string LicenseClaimKey6 = "LicenseHardwareId";
    public static readonly string LicenseClaimKey7 = "LicenseFingerprintHash";
    public static readonly string LicenseClaimKey8 = "IsActive";
        
    public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain chain, License license,
        string publicKey)
    {
        // The check runs when the chain is evaluated, not here; license and publicKey are captured
        // by the lambda.
        return chain.Is(() => license.VerifySignature(publicKey));
    }

    public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
    {
        return chain.Is(() => license.IsValid());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license)
    {
        // Pairs with WithProductVersion, which writes a Version under LicenseClaimKey2.
        return license.GetAttributeValue<Version>(LicenseClaimKey2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductName(this License license)
    {
        return license.GetAttributeValue<string>(LicenseClaimKey3);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        // nameof(license.Expiration) is the text "Expiration", the same key GetBuilderExpiration
        // uses.
        return license.GetAttributeValue<DateTimeOffset>(nameof(license.Expiration));
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetIssueDate(this License license)
    {
        // "Generated" is passed as a literal key, not through a constant.
        return license.GetAttributeValue<DateTimeOffset>("Generated");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpiration(this ILicenseBuilder builder)
    {
        return builder.GetBuilderAttributeValue<DateTimeOffset>(nameof(License.Expiration));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        return license.GetAttributeValue<EyeLicenseType>(LicenseClaimKey1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder)
    {
        return builder.GetBuilderAttributeValue<EyeLicenseType>(LicenseClaimKey1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        // The stored value is requested as a Dictionary<string, string> and handed back as a
        // read-only view of it.
        return license.GetAttributeValue<Dictionary<string, string>>(nameof(license.AdditionalAttributes));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        // Reads LicenseClaimKey4, the key WithQuantity writes.
        return license.GetAttributeValue<int>(LicenseClaimKey4);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxActivations(this License license)
    {
        // Reads LicenseClaimKey5, the key that both WithMaxUsers and WithMaxActivations write.
        return license.GetAttributeValue<int>(LicenseClaimKey5);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this License license)
    {
        // Reads LicenseClaimKey7 as a string. WithMinimumVersion writes a Version under that same
        // key, while WithCustomerName writes LicenseClaimKey3.
        return license.GetAttributeValue<string>(LicenseClaimKey7);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderCustomerName(this ILicenseBuilder builder)
    {
        return builder.GetBuilderAttributeValue<string>(LicenseClaimKey7);
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithCustomerName(this ILicenseBuilder builder, string value)
    {
        // LicenseClaimKey3 is also the key GetProductName reads.
        return builder.WithAdditionalAttribute(LicenseClaimKey3, value);
    }

    /// <summary>
    /// Gives untyped access to any key, returning its value as a string.
    /// </summary>
    public static string GetAttribute(this License license, string key)
    {
        return license.GetAttributeValue<string>(key);
    }
        
    public static string GetBuilderAttribute(this ILicenseBuilder builder, string key)
    {
        return builder.GetBuilderAttributeValue<string>(key);
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value)
    {
        return builder.WithAdditionalAttribute(LicenseClaimKey1, value);
    }
        
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value)
    {
        return builder.WithAdditionalAttribute(LicenseClaimKey2, value);
    }
        
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttribute(LicenseClaimKey4, value);
    }

    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttribute(LicenseClaimKey5, value);
    }

    public static ILicenseBuilder WithMaxActivations(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttribute(LicenseClaimKey5, value);
    }

    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version value)
    {
        return builder.WithAdditionalAttribute(LicenseClaimKey7, value);
    }

    public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset value)
    {
        // Sets the built-in expiration through Expires rather than as an additional attribute.
        return builder.Expires(value);
    }
}
