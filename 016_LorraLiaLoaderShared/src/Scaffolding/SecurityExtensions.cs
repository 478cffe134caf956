/*
 * Helpers for licensing and tokens. Two JWT extensions each return one claim value.
 * LicenseExtensions read and write named custom attributes on Standard.Licensing licenses and
 * builders, and add validation assertions. TextEncodingExtensions turn bytes into hex. The With
 * builder methods store each value as a string under a fixed key, and the matching Get readers
 * parse that key back. Readers of required attributes throw InvalidDataException when the key is
 * missing, while the type readers default to EyeLicenseType.Eye. Three readers return fixed
 * placeholders for licenses whose Type is not Standard.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using LorraLia.Loader.Shared.Api;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Security;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class JwtTokenExtensions
{
    public static string GetTokenId(this JwtSecurityToken token)
    {
        // Returns the value of the claim whose type is the text AssemblyPath.
        return token.Claims.GetClaim(nameof(AuthenticatedAssembly.AssemblyPath)).Value;
    }

    public static string GetTokenSubject(this JwtSecurityToken token)
    {
        return token.Claims.GetClaim(nameof(AuthenticatedAssembly.AssemblyKey)).Value;
    }
}

public static class LicenseExtensions
{
    /// <summary>
    /// These readonly fields hold the attribute key names that the writers and readers below share.
    /// GetProductVersion accepts both SettingKey1 and SettingKey8, and SettingKey1 wins when both
    /// are present.
    /// </summary>
    public static readonly string SettingKey1 = ((Func<string>) (() => "key.Version"))();

    public static readonly string SettingKey2 = ((Func<string>) (() => "key.ExpiresAtUtc"))();

    public static readonly string SettingKey3 = ((Func<string>) (() => "key.PublishedAtUtc"))();

    public static readonly string SettingKey4 = ((Func<string>) (() => "key.HwIds"))();

    public static readonly string SettingKey5 = ((Func<string>) (() => "key.EyeServer"))();

    public static readonly string SettingKey6 = ((Func<string>) (() => "key.LicenseId"))();

    public static readonly string SettingKey7 = ((Func<string>) (() => "key.Type"))();

    public static readonly string SettingKey8 = ((Func<string>) (() => "key.FileVersion"))();
    
    public static IValidationChain ValidateWithLicenseAndKey(this IStartValidationChain validationChain, License license, string expectedHwId)
    {
        // The customer name is treated as a comma-separated list, and the check passes only when
        // one entry equals expectedHwId exactly. With "a,b" and "b" it passes, but with "a, b" and
        // "b" it fails because of the leading space. For a non-Standard license, the placeholder
        // name is checked instead.
        return validationChain.AssertThat(x => license.GetCustomerName().Split(',').Contains(expectedHwId), message: $"Invalid activation id, license id {license.Id}");
    }

    public static IValidationChain ValidateWithLicense(this IStartValidationChain validationChain, License license)
    {
        // The assertions run in a fixed order: expiry, outdated license version, then expired
        // trial. Each has its own resource message. The first formats the expiration with the
        // current culture's short date pattern "d".
        return validationChain.AssertThat(x => !license.IsExpired(),
                message: string.Format(Resources.LicenseScreen_EXPIRED_Expires, license.Expiration.ToString("d")))
            .AssertThat(x => !license.IsLicenseVersionOutdated(), Resources.LicenseUpdateRequired)
            .AssertThat(x => !license.IsTrialExpired(), Resources.LicenseTrialPeriodExpired);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this License license)
    {
        if (license.Type != LicenseType.Standard)
        {
            return new Version(0, 0, 1, 0);
        }
        
        // new Version throws ArgumentException on text with fewer than two parts, such as "1", and
        // FormatException on non-numeric parts.
        if (license.AdditionalAttributes.TryGet(SettingKey1, out var version))
        {
            return new Version(version);
        }

        if (license.AdditionalAttributes.TryGet(SettingKey8, out var legacyVersion))
        {
            return new Version(legacyVersion);
        }

        throw new InvalidDataException($"License doesn't contain version data, id: {license.Id}");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this License license)
    {
        if (license.Type != LicenseType.Standard)
        {
            // The placeholder has no commas, so the hardware id check in ValidateWithLicenseAndKey
            // compares the whole string.
            return $"no-{nameof(GetCustomerName)}-key";
        }

        if (license.AdditionalAttributes.TryGet(SettingKey4, out var hwIds))
        {
            return hwIds;
        }

        throw new InvalidDataException($"License doesn't contain {nameof(GetCustomerName)}, id: {license.Id}");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license)
    {
        if (license.AdditionalAttributes.TryGet(SettingKey2, out var value))
        {
            // The text must match the RFC1123 "R" pattern that WithExpiration writes, or
            // ParseExact throws FormatException. The parsed value is then shifted to UTC.
            return DateTimeOffset.ParseExact(value, "R", null).ToUniversalTime();
        }
        
        throw new InvalidDataException($"License {license.Id} doesn't contain {nameof(GetExpirationDate)}");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreationDate(this License license)
    {
        if (license.AdditionalAttributes.TryGet(SettingKey3, out var value))
        {
            return DateTimeOffset.ParseExact(value, "R", null).ToUniversalTime();
        }

        throw new InvalidDataException($"License doesn't contain {nameof(GetCreationDate)}, id: {license.Id}");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpiration(this ILicenseBuilder license)
    {
        // This reads the same key from the builder's dictionary, before a license is generated
        // from it.
        if (license.AdditionalAttributes.TryGetValue(SettingKey2, out var value))
        {
            return DateTimeOffset.ParseExact(value, "R", null).ToUniversalTime();
        }
        
        throw new InvalidDataException($"License doesn't contain {nameof(GetBuilderExpiration)}");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        if (license.AdditionalAttributes.TryGet(nameof(EyeLicenseType), out var value))
        {
            // Enum.Parse with a type and a string is case-sensitive and throws ArgumentException
            // for a name that is not an EyeLicenseType member.
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), value);
        }
        return EyeLicenseType.Eye;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license)
    {
        if (license.AdditionalAttributes.TryGetValue(nameof(EyeLicenseType), out var value))
        {
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), value);
        }
        return EyeLicenseType.Eye;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
    {
        if (license.Type != LicenseType.Standard)
        {
            // A new empty dictionary is returned on each call for non-Standard licenses.
            return new Dictionary<string, string>();
        }

        return license.AdditionalAttributes.Get();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license)
    {
        // This reads the UserId key, which is the key WithQuantity writes. int.Parse throws
        // FormatException on non-numeric text.
        if (license.AdditionalAttributes.TryGet(nameof(EyeLicenseInfo.UserId), out var value))
        {
            return int.Parse(value);
        }
        
        throw new InvalidDataException($"License {license.Id} doesn't contain {nameof(EyeLicenseInfo.UserId)}");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxUsers(this License license)
    {
        // This reads the LicenseKeyId key, which is the key WithMaxUsers writes.
        if (license.AdditionalAttributes.TryGet(nameof(EyeLicenseInfo.LicenseKeyId), out var licenseKeyId))
        {
            return int.Parse(licenseKeyId);
        }

        throw new InvalidDataException($"License {license.Id} doesn't contain {nameof(EyeLicenseInfo.LicenseKeyId)}");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetProductName(this License license)
    {
        // The product name lives under the Username key, the same key WithProductName and
        // GetBuilderProductName use.
        if (license.AdditionalAttributes.TryGet(nameof(EyeLicenseInfo.Username), out var value))
        {
            return value;
        }
        
        throw new InvalidDataException($"License {license.Id} doesn't contain {nameof(EyeLicenseInfo.Username)}");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderProductName(this ILicenseBuilder license)
    {
        if (license.AdditionalAttributes.TryGetValue(nameof(EyeLicenseInfo.Username), out var value))
        {
            return value;
        }
        
        throw new InvalidDataException($"License doesn't contain {nameof(EyeLicenseInfo.Username)}");
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithProductName(this ILicenseBuilder license, string value)
    {
        return license.WithAdditionalAttribute(nameof(EyeLicenseInfo.Username), value);
    }

    public static string GetLicenseAttribute(this License license, string assemblyType)
    {
        // Unlike the TryGet readers above, this indexes directly and has no fallback for a missing
        // key.
        return license.AdditionalAttributes.Get()[assemblyType];
    }
    
    public static string GetBuilderAttribute(this ILicenseBuilder license, string assemblyType)
    {
        return license.AdditionalAttributes[assemblyType];
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType value)
    {
        // This also writes SettingKey1 as new Version(), which formats as "0.0", before adding the
        // type attribute.
        return license.WithProductVersion(new Version()).WithAdditionalAttribute(nameof(EyeLicenseType), value.ToString());
    }

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, Version value)
    {
        return license.WithAdditionalAttribute(SettingKey1, value.ToString());
    }
    
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder license, int value)
    {
        return license.WithAdditionalAttribute(nameof(EyeLicenseInfo.UserId), value.ToString());
    }
    
    public static ILicenseBuilder WithThreshold(this ILicenseBuilder license, int value)
    {
        // The key is the method's own name, "WithThreshold". No reader in this class uses that
        // key.
        return license.WithAdditionalAttribute(nameof(WithThreshold), value.ToString());
    }
    
    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder license, int value)
    {
        return license.WithAdditionalAttribute(nameof(EyeLicenseInfo.LicenseKeyId), value.ToString());
    }
    
    public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder license, Version value)
    {
        // The key is the method's own name, "WithMinimumVersion". No reader in this class uses
        // that key.
        return license.WithAdditionalAttribute(nameof(WithMinimumVersion), value.ToString());
    }
    
    public static ILicenseBuilder WithExpiration(this ILicenseBuilder license, DateTimeOffset value)
    {
        // Converting to UTC first makes the "R" text a true GMT time, so GetExpirationDate and
        // GetBuilderExpiration parse back the same instant.
        return license.WithAdditionalAttribute(SettingKey2, value.UtcDateTime.ToString("R"));
    }
}

public static class TextEncodingExtensions
{
    public static string ToEncodedString(byte[] data)
    {
        // The result is uppercase hex with the dashes removed, so bytes 0x0A and 0xFF give "0AFF".
        return BitConverter.ToString(data).Replace("-", string.Empty);
    }

    public static string EncodeText(string password)
    {
        using(var sha = SHA256.Create())
        {
            // Encoding.Unicode is UTF-16 little-endian, so the hash differs from SHA-256 over the
            // UTF-8 bytes of the same text. The result is always 64 uppercase hex characters.
            var textData = Encoding.Unicode.GetBytes(password);
            var hash = sha.ComputeHash(textData);
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
    }
}
