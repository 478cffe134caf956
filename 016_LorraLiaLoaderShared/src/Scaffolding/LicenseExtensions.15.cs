/*
 * Extension helpers around Standard.Licensing that do three jobs: run validation chains against
 * the embedded public key, read typed values from a license's additional attributes, and write
 * those same attributes through builder setters. Getters and setters meet through the shared Keys
 * entries. A value written by WithVersion, WithLicenseType, WithMaxClientsRunning or WithMaxUsers
 * is read back by GetProductVersion, GetLicenseType, GetQuantity or GetMaxInstances. Builder-side
 * getters reach the license under construction through reflection on a private field of the
 * builder.
 */
using System;
using System.Ext;
using System.Reflection;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing.Security.Cryptography;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    /// <summary>
    /// PEM-encoded public key that both validation chains pass to HasCryptoError to check the
    /// license signature.
    /// </summary>
    public static readonly string SettingKeyOne =
        @"-----BEGIN PUBLIC KEY-----
MIIEIjANBgkqhkiG9w0BAQEFAAOCBA8AMIIECgKCBAEA9XlI7VFBDmsqXUaGgfQk
BzLQ3tly8dmHq6B/XBmUx7l7efpFJ0zsF3IxEfmgsqjk/NDNGp8kcj3EEFQlwJFw
7F5D6m504/nMfO1ORVCFuu/CA3juDuHqdTmvamGMYgCpoKhKonXyduWgJn6nHPVE
eZq1hDtZ+Ql7bfY/Py5rfGBavcpMGIhEEdz0+/V96gUHpMGvEezCzPmjVbkTXw6h
BH3lw/8Q7Z6LcDBCHPIBGSaTgCnULU5EP0MBY7mb97rQT4hkMFmNrC4yV2n5jOfO
mcUMTjjJbUGTTIGtA7Y7TUax31OpRXp7DA8n46sdpW+Iag7JPw5QzuH2d15EYXb7
qduY/Ih+5/nh+gilUWnk+6YYXwVFHtys0YfG++QgkKl7hc7TC+oVw3vklQBB//77
tVaZT0gspIgkzxVRZELbrSzNm7NNa0D5vlnrWArjIAuRMQaxr8n4XDAtMMh7RbdQ
CYbkxoT0a/7UT16he5hCjSoZguvMAG/0bk3kjDXuZKbnDKHiRDk79FqlE/S4q4Dk
vcLUrHXH7E8erNqgAldehl8eD8TzAH8JVspS2GIcDwvyZ6hJ33YTKD77xSPQg/FF
aQYClkR79gSxEB3VfPwzBaRGw2ipn2ABzT2moqAdpTTf41yQwtrDCVQc63/FAPSM
IfB3y4nOBx2T7BHXNcXwU3z1/zS4f+Jshi4vUYb4Qzdp8Xk4uT3kL1KwnEE70O5Q
drZkVdlCevNF5scrhwjGCsif7Z3+Ott+ygMvisIoNPjAqGVPZekrFdATbU3gadfI
ICkeXdmfk3dRnWoocnftRl3hhKDoeeaEvjaeDBvpoQkm4uctQKq9osJlG7jQDK4E
yZZQuZa65uKkYmeT1cp1PUrIW523JsOvyM8lYjFEZ4muvWlTGaT78gjXP9CPSa3i
Vde6Ay9Z+YqZ08jVwfFBPAbf9JQG8Hmjw9aYC92BGo5cblqsCjAocvY//kUZCGXz
4jnOsf3ton4BkWAilm0hkccbJKDlwLjAamZJbzokymsYMWH8+rr3y+c32sjFGXgq
Sy3Ch86bL0QdTW+PIplRDn+CvUs2JE3IHsWwhvhM/TNQ9JaYByxP3Td/Z3j27gRL
zBxVKSn/asWxD02DzOnYxU7NryaJr6NM/DLW24385TsYiJ+qxSDecyx326eslIIO
T147RJlpCLNSH3BtH8jVM9kKNsqTU98zLbdIr5bWZOTQ6OPrKjlvOu7/HPJsD/2z
aK5jI8VKFNOlVM6Ii+jWeCETRFXSyl9OCamTqTMNDfpPtZHzM7RZ1WR5Lm1Ak5t3
PdMaj5mPwpefIz/iucRhwNHN/FsQrXlhleyE79QVGjGiCk0Ck3oLaZSz72Z7bKAe
wVaV2IdD5okfMPLvBGAWTfigR9ylR0ujUAI28kIcVsojXMZNRE8jUr9TFhskgd/4
fT1PMAAUHdmz7U1rCyaSp9xicQuBdj6u5OWMQCoVELrcHdu0kBpIbncA6totS4p/
4svNDrDToTlNU3lkcX9jDXfZgn36PZrMZorV5iZXKZ9KaghSlZzpCsgF8MDsGstc
Jg5NHTD1zdVCIIu/AgMBAAE=
-----END PUBLIC KEY-----";

    public static readonly string SettingKeyTwo;
    public static readonly string SettingKeyThree;
    public static readonly string SettingKeyFour;
    public static readonly string SettingKeyFive;
    public static readonly string SettingKeySix;
    public static readonly string SettingKeySeven;
    public static readonly string SettingKeyEight;

    /// <summary>
    /// Checks run in a fixed order, each followed by ThrowIfInvalid: machine limit, signature
    /// against SettingKeyOne, expiry, then blockers for the named feature. Only this last step
    /// differs from IsBlocked.
    /// </summary>
    public static IValidationChain IsBlockedByFeature(this IStartValidationChain This, Standard.Licensing.License license, string featureName)
    {
        return This.HasMachineLimitExceeded(license)
            .ThrowIfInvalid()
            .HasCryptoError(SettingKeyOne)
            .ThrowIfInvalid()
            .HasExpired(license)
            .ThrowIfInvalid()
            .FromFeatureValidation(featureName).HasFeatureBlockers(license)
            .ThrowIfInvalid();
    }
    
    /// <summary>
    /// Same sequence as IsBlockedByFeature, except the final step checks product-level blockers
    /// rather than those of a single feature.
    /// </summary>
    public static IValidationChain IsBlocked(this IStartValidationChain This, Standard.Licensing.License license)
    {
        return This.HasMachineLimitExceeded(license)
            .ThrowIfInvalid()
            .HasCryptoError(SettingKeyOne)
            .ThrowIfInvalid()
            .HasExpired(license)
            .ThrowIfInvalid()
            .FromProductValidation().HasProductBlockers(license)
            .ThrowIfInvalid();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Version GetProductVersion(this Standard.Licensing.License This)
    {
        // The stored text is converted with Version.Parse, which matches the ToString form that
        // WithVersion writes.
        return This.AdditionalAttributes.Get(LorraLia.Loader.Shared.Api.Keys.VersionKey.Key).As<Version>(Version.Parse);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static string GetCustomerName(this Standard.Licensing.License This)
    {
        return This.Customer?.Name;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this Standard.Licensing.License This)
    {
        return This.Expiration;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetCreatedDate(this Standard.Licensing.License This)
    {
        // No creation date is stored; it is derived as thirty days before expiration. For example,
        // an expiry 45 days from now gives a creation date 15 days from now.
        return This.GetExpirationDate() - TimeSpan.FromDays(30);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetBuilderExpirationDate(this Standard.Licensing.ILicenseBuilder This)
    {
        return GetBuiltLicense(This).GetExpirationDate();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this Standard.Licensing.License This)
    {
        // Enum.Parse matches the member name that WithLicenseType stores via ToString. It throws
        // for text that is neither a member name nor a number.
        return This.AdditionalAttributes.Get(LorraLia.Loader.Shared.Api.Keys.TypeKey.Key).As(x => Enum.Parse<EyeLicenseType>(x));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetBuilderLicenseType(this Standard.Licensing.ILicenseBuilder This)
    {
        return GetBuiltLicense(This).GetLicenseType();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static System.Collections.Generic.IReadOnlyDictionary<string, string> GetAdditionalAttributes(this Standard.Licensing.License This)
    {
        // The as cast yields null instead of throwing when the object returned by GetAll does not
        // implement IReadOnlyDictionary<string, string>.
        return This.AdditionalAttributes.GetAll() as System.Collections.Generic.IReadOnlyDictionary<string, string>;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this Standard.Licensing.License This)
    {
        // Falls back to 2 when the attribute is missing or not an integer, so a license built
        // without WithMaxClientsRunning reports 2.
        return int.TryParse(This.GetAttribute(LorraLia.Loader.Shared.Api.Keys.MaxClientsRunningKey.Key), out var value) ? value : 2;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static int GetMaxInstances(this Standard.Licensing.License This)
    {
        // Reads the value written by WithMaxUsers; missing or non-numeric text gives the default
        // of 8.
        return int.TryParse(This.GetAttribute(LorraLia.Loader.Shared.Api.Keys.MaxPipsOpenedKey.Key), out var value) ? value : 8;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseRequest(this Standard.Licensing.License This)
    {
        // A missing request attribute yields the placeholder text rather than null. GetBuilderId
        // returns null for the same missing key.
        return This.GetAttribute(LorraLia.Loader.Shared.Api.Keys.LicenseRequestKey.Key) ?? "<Unavailable>";
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static string GetBuilderId(this Standard.Licensing.ILicenseBuilder This)
    {
        return This.GetBuilderAttribute(LorraLia.Loader.Shared.Api.Keys.LicenseRequestKey.Key);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static Standard.Licensing.ILicenseBuilder WithLicenseeName(this Standard.Licensing.ILicenseBuilder This, string request)
    {
        // Stores the request string under LicenseRequestKey, the same key that GetLicenseRequest
        // and GetBuilderId read.
        return This.WithAdditionalAttributes(x => x.Add(LorraLia.Loader.Shared.Api.Keys.LicenseRequestKey.Key, request));
    }

    public static string GetAttribute(this Standard.Licensing.License This, string key)
    {
        // TryGetValue lets a missing key return null instead of throwing KeyNotFoundException.
        return This.GetAdditionalAttributes().TryGetValue(key, out var value) ? value : null;
    }

    public static string GetBuilderAttribute(this Standard.Licensing.ILicenseBuilder This, string key)
    {
        return GetBuiltLicense(This).GetAttribute(key);
    }

    public static Standard.Licensing.ILicenseBuilder WithLicenseType(this Standard.Licensing.ILicenseBuilder This, LorraLia.Loader.Shared.Api.EyeLicenseType licenseType)
    {
        // Stores the enum member name, which GetLicenseType parses back into the same member.
        return This.WithAdditionalAttributes(x => x.Add(LorraLia.Loader.Shared.Api.Keys.TypeKey.Key, licenseType.ToString()));
    }

    public static Standard.Licensing.ILicenseBuilder WithVersion(this Standard.Licensing.ILicenseBuilder This, Version version)
    {
        return This.WithAdditionalAttributes(x => x.Add(LorraLia.Loader.Shared.Api.Keys.VersionKey.Key, version.ToString()));
    }

    public static Standard.Licensing.ILicenseBuilder WithMaxClientsRunning(this Standard.Licensing.ILicenseBuilder This, int maxClientsRunning)
    {
        return This.WithAdditionalAttributes(x => x.Add(LorraLia.Loader.Shared.Api.Keys.MaxClientsRunningKey.Key, maxClientsRunning.ToString()));
    }

    public static Standard.Licensing.ILicenseBuilder WithMaxUsers(this Standard.Licensing.ILicenseBuilder This, int maxPipsOpened)
    {
        return This.WithAdditionalAttributes(x => x.Add(LorraLia.Loader.Shared.Api.Keys.MaxPipsOpenedKey.Key, maxPipsOpened.ToString()));
    }

    public static Standard.Licensing.ILicenseBuilder WithMaxProjects(this Standard.Licensing.ILicenseBuilder This, int expireIn)
    {
        // The argument is treated as a day count. Expiration is set that many days after the
        // current UTC time, so 30 gives an expiry thirty days from now and a negative value gives
        // one in the past.
        return This.ExpiresAt(DateTime.UtcNow + TimeSpan.FromDays(expireIn));
    }

    public static Standard.Licensing.ILicenseBuilder WithIssueTime(this Standard.Licensing.ILicenseBuilder This, Version issueDate)
    {
        // The issue time is stored as the text form of the Version under IssueTimeKey; no getter
        // in this class reads it back.
        return This.WithAdditionalAttributes(x => x.Add(LorraLia.Loader.Shared.Api.Keys.IssueTimeKey.Key, issueDate.ToString()));
    }

    public static Standard.Licensing.ILicenseBuilder WithExpirationDate(this Standard.Licensing.ILicenseBuilder This, DateTimeOffset expirationDate)
    {
        // Converting to UtcDateTime fixes the stored expiration in UTC, so 12:00 at +02:00 is
        // stored as 10:00 UTC.
        return This.ExpiresAt(expirationDate.UtcDateTime);
    }

    /// <summary>
    /// Reads the builder's private instance field named license by reflection. If the builder type
    /// has no such field, the result is null, and the builder getters then throw when they
    /// dereference it. If the field holds some other type, the cast throws InvalidCastException.
    /// </summary>
    private static Standard.Licensing.License GetBuiltLicense(Standard.Licensing.ILicenseBuilder builder)
    {
        var licenseField = builder.GetType().GetField("license", BindingFlags.Instance | BindingFlags.NonPublic);
        return (Standard.Licensing.License) licenseField?.GetValue(builder);
    }
}
