/*
 * Reads and writes license claim attributes. The builder methods store the version and license
 * type under two keys fixed at type initialization, and the getters read them back under the same
 * keys. EnsureVersionIsValid compares a claim's stored version with the running assembly version
 * through ClaimQuery.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Security;
using LorraLia.Loader.Shared.Api;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseAttributeExtensions
{
    /// <summary>
    /// Both keys are looked up once, when the class is initialized, and writers and readers share
    /// them. Changing either id means attributes written under the old key are no longer found.
    /// </summary>
    public static readonly string VersionKey = LocalizedStrings.GetString(5174);

    public static readonly string LicenseTypeKey = LocalizedStrings.GetString(5195);

    public static LicenseError EnsureVersionIsValid(this ClaimCollection claims, LicenseClaim claim)
    {
        // expectedVersion is read once from the claim parameter. The predicate ignores its own
        // argument x and uses this captured value instead.
        var expectedVersion = GetVersion(claim);
        return ClaimQuery.EnsureSignatureIsValid(claims, new Predicate<LicenseClaim>(x => string.IsNullOrEmpty(IShareApi.AssemblyVersion) || string.IsNullOrEmpty(expectedVersion) || string.Equals(expectedVersion, IShareApi.AssemblyVersion)), new EyeAuthenticationRecord
        {
            Message = $"Your license verification has failed because the installed version '{expectedVersion}' does not match authorized version '{IShareApi.AssemblyVersion}",
            HowToResolve = "Please, check for updates online and try again"
        });
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetVersion(this LicenseClaim claim)
    {
        // Returns null when the claim has no additional attributes or no entry under VersionKey.
        return claim.AdditionalAttributes?.GetValueOrDefault(VersionKey);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this LicenseClaim claim)
    {
        // Parsing ignores case and also accepts numeric strings. A missing attribute (null) or a
        // name that matches no member yields Unknown.
        if (Enum.TryParse(claim.GetAttribute(LicenseTypeKey), ignoreCase: true, out EyeLicenseType licenseType))
        {
            return licenseType;
        }

        return EyeLicenseType.Unknown;
    }

    public static string GetAttribute(this LicenseClaim claim, string key)
    {
        return claim.AdditionalAttributes?.GetValueOrDefault(key);
    }

    public static LicenseBuilder WithLicenseType(this LicenseBuilder builder, EyeLicenseType licenseType)
    {
        // Stores the enum member name, which GetLicenseType parses back.
        return builder.WithAttribute(LicenseTypeKey, licenseType.ToString());
    }

    public static LicenseBuilder WithVersion(this LicenseBuilder builder, Version version)
    {
        return builder.WithAttribute(VersionKey, (version.ToNormalizedVersion()).ToString());
    }

    public static LicenseBuilder WithAttribute(this LicenseBuilder builder, string key, string value)
    {
        // Each call passes a one-entry dictionary; how repeated keys combine is left to
        // WithAdditionalAttributes.
        return builder.WithAdditionalAttributes(new Dictionary<string, string>
        {
            {
                key,
                value
            }
        });
    }

    public static LicenseBuilder WithProductFeature(this LicenseBuilder builder, string key, string value)
    {
        return builder.WithProductFeatures(new Dictionary<string, string>
        {
            {
                key,
                value
            }
        });
    }
}
