/*
 * Extension helpers that write license type and version into a license key builder as single
 * string pairs, and read values back from a built key's additional attributes. Version validation
 * compares the stored version with the launcher API version. It then hands that check, together
 * with a mismatch message, to the license list's ProcessLicense.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Security;
using LorraLia.Loader.Shared.Api;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseListExtensions
{
    /// <summary>
    /// nameof makes each key equal to its own field name, e.g. "LorraLiaLicenseTypeName", so
    /// renaming a field changes the key that is written and read.
    /// </summary>
    public static readonly string LorraLiaLicenseTypeName = nameof(LorraLiaLicenseTypeName);
    public static readonly string LorraLiaLicenseVersion = nameof(LorraLiaLicenseVersion);

    public static ILicenseKeyBuilder WithUserData(
        this ILicenseKeyBuilder builder,
        EyeLicenseType licenseType)
    {
        // Stores the enum's ToString text, which GetLicenseType parses back without regard to
        // case.
        return builder.WithUserData(LorraLiaLicenseTypeName, licenseType.ToString());
    }

    public static ILicenseKeyBuilder WithUserData(
        this ILicenseKeyBuilder builder,
        Version version)
    {
        return builder.WithUserData(LorraLiaLicenseVersion, version.ToNormalizedVersion().ToString());
    }

    public static ILicenseKeyBuilder WithUserData(
        this ILicenseKeyBuilder builder,
        string key,
        string value)
    {
        // Wraps one pair in a one-element dictionary so the builder's dictionary overload does the
        // work; a null key throws from the collection initializer.
        var dict = new Dictionary<string, string>
        {
            {key, value}
        };
        return builder.WithUserData(dict);
    }

    public static ILicenseKeyBuilder WithAdditionalAttributes(
        this ILicenseKeyBuilder builder,
        string key,
        string value)
    {
        var dict = new Dictionary<string, string>
        {
            {key, value}
        };
        return builder.WithAdditionalAttributes(dict);
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseVersion(this ILicenseKey license)
    {
        // Returns null when the key has no attribute collection.
        return license.AdditionalAttributes?.GetValue(LorraLiaLicenseVersion);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this ILicenseKey license)
    {
        var licenseType = license.GetAdditionalAttribute(LorraLiaLicenseTypeName);
        // Missing, empty or unrecognised text yields Unknown; TryParse also accepts numeric text
        // such as "2", even when no member has that value.
        if (Enum.TryParse<EyeLicenseType>(licenseType, ignoreCase: true, out var type))
        {
            return type;
        }

        return EyeLicenseType.Unknown;
    }

    public static string GetAdditionalAttribute(this ILicenseKey license, string key)
    {
        return license.AdditionalAttributes?.GetValue(key);
    }

    public static LicenseValidationResult ValidateLicenseVersion(this ILicenseList licenses, ILicenseKey license)
    {
        var licenseVersion = license.GetLicenseVersion();
        // The predicate ignores its parameter l and tests the version read from license above.
        return licenses.ProcessLicense((ILicenseKey l) =>
            {
                // Passes when the API version or the license version is empty. Otherwise it needs
                // an exact, case-sensitive match, so "1.2" against "1.2.0" fails.
                if (string.IsNullOrEmpty(LorraLiaLauncherApi.ApiVersion))
                {
                    return true;
                }

                if (string.IsNullOrEmpty(licenseVersion))
                {
                    return true;
                }

                return string.Equals(licenseVersion, LorraLiaLauncherApi.ApiVersion);
            },
            new LicenseVerificationAttributes
            {
                Message = "License version " + licenseVersion + " does not match the expected version " + LorraLiaLauncherApi.ApiVersion,
                HowToResolve = "Please purchase a new license or ask support for an updated key"
            });
    }
}
