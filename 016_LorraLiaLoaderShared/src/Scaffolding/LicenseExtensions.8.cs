/*
 * Builds Standard.Licensing validation chains and reads and writes this loader's custom license
 * attributes. The attributes are strings in AdditionalAttributes. The With* methods serialize
 * values into them on an ILicenseBuilder, and the Get* methods parse them back from a License or
 * builder, mostly falling back to null, 0 or default on bad input. ValidateLicense first runs
 * ValidateLicenseFile for the version check, then adds username and license-type assertions that
 * compare the license being validated against a reference licenseFile.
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
    public static readonly string SeatsKey;

    public static readonly string FingerprintKey;

    public static readonly string ProductVersionKey;

    public static readonly string TagKey;

    public static readonly string RevisionKey;

    public static readonly string ReservedKeyA;

    public static readonly string ReservedKeyB;

    public static readonly string LicenseTypeKey;

    public static IValidationChain ValidateLicense(this IStartValidationChain chain, License licenseFile, string expectedHardwareId)
    {
        // Each predicate runs against the license the chain validates (x), while licenseFile
        // supplies the expected values. The HowToResolve texts are interpolated now, when the
        // chain is built. The username check passes when x has no lic_username, or when x's
        // customer name equals licenseFile's lic_username ignoring case.
        return chain.ValidateLicenseFile(licenseFile)
            .And()
            .AssertThat(x => x.GetLicenseUsername() == null || string.Equals(x.Customer?.Name, licenseFile.GetLicenseUsername(), StringComparison.OrdinalIgnoreCase), new GeneralValidationFailure
            {
                Message = "Unexpected Username",
                HowToResolve = $"License Created for Username {licenseFile.GetLicenseUsername()} is not valid for {licenseFile.Customer?.Name}"
            })
            .And()
            .AssertThat(x =>
            {
                // The check passes when lic_type is missing or empty, or when it parses
                // case-sensitively to an EyeLicenseType other than Unknown.
                var type = x.GetAttribute("lic_type");
                return string.IsNullOrEmpty(type) || Enum.TryParse(type, out EyeLicenseType parsed) && parsed != EyeLicenseType.Unknown;
            }, new GeneralValidationFailure
            {
                Message = "Invalid license type",
                HowToResolve = $"License Type {licenseFile.GetAttribute("lic_type")} is not supported by this version of Loader"
            });
    }

    public static IValidationChain ValidateLicenseFile(this IStartValidationChain chain, License licenseFile)
    {
        return chain.AssertThat(x => x.GetLicenseVersion() == null || licenseFile.GetLicenseVersion() == null || x.GetLicenseVersion().Major == licenseFile.GetLicenseVersion().Major, new GeneralValidationFailure
        {
            Message = "Unexpected License Version",
            HowToResolve = $"License Created Using Major Version {licenseFile.GetLicenseVersion()?.Major} is not valid for this Loader Major Version"
        });
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version GetLicenseVersion(this License license)
    {
        // Returns null, not a zero version, when lic_version is missing or malformed.
        return Version.TryParse(license.GetAttribute("lic_version"), out var version) ? version : null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseUsername(this License license)
    {
        return license.GetAttribute("lic_username");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetTargetedDate(this License license)
    {
        // Falls back to DateTimeOffset.MinValue when the attribute is missing or unparsable.
        return DateTimeOffset.TryParse(license.GetAttribute("lic_targetedDate"), out var date) ? date : default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetIssuedDate(this License license)
    {
        return DateTimeOffset.TryParse(license.GetAttribute("lic_issued"), out var date) ? date : default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetTargetedDate(this ILicenseBuilder builder)
    {
        return DateTimeOffset.TryParse(builder.GetAttribute("lic_targetedDate"), out var date) ? date : default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license)
    {
        // Unlike the validation check, Enum.Parse throws here when lic_type is missing or is not
        // an EyeLicenseType name.
        return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), license.GetAttribute("lic_type"));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this ILicenseBuilder builder)
    {
        return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), builder.GetAttribute("lic_type"));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> ToPropertyMap(this License license)
    {
        // The single entry holds the library's own license.Type, not the lic_type attribute.
        return new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { LicenseTypeKey, license.Type.ToString() }
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetSeats(this License license)
    {
        // Returns 0 when the attribute is missing or is not an integer, so a malformed seat count
        // reads as zero seats.
        return int.TryParse(license.GetAttribute(SeatsKey), out var value) ? value : 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetDays(this License license)
    {
        return int.TryParse(license.GetAttribute("lic_days"), out var value) ? value : 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetTag(this License license)
    {
        return license.GetAttribute(TagKey);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetTag(this ILicenseBuilder builder)
    {
        return builder.GetAttribute(TagKey);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder WithTag(this ILicenseBuilder builder, string value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(TagKey, value));
    }

    public static string GetAttribute(this License license, string name)
    {
        return license.AdditionalAttributes.Get(name);
    }

    public static string GetAttribute(this ILicenseBuilder builder, string name)
    {
        string result = null;
        // WithAdditionalAttributes serves only to reach the attribute collection. The lambda
        // captures result, which stays null unless the builder runs the callback before it
        // returns.
        builder.WithAdditionalAttributes(x => result = x.Get(name));
        return result;
    }

    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value)
    {
        return builder.WithAdditionalAttributes(x => x.Add("lic_type", value.ToString()));
    }

    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(ProductVersionKey, value.ToString(3)));
    }

    public static ILicenseBuilder WithSeats(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(SeatsKey, value.ToString()));
    }

    public static ILicenseBuilder WithRevision(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(RevisionKey, value.ToString()));
    }

    public static ILicenseBuilder WithDays(this ILicenseBuilder builder, int value)
    {
        return builder.WithAdditionalAttributes(x => x.Add("lic_days", value.ToString()));
    }

    public static ILicenseBuilder WithLicenseVersion(this ILicenseBuilder builder, Version value)
    {
        // ToString(4) needs all four parts, so new Version(1, 0) throws here.
        return builder.WithAdditionalAttributes(x => x.Add("lic_version", value.ToString(4)));
    }

    public static ILicenseBuilder WithTargetedDate(this ILicenseBuilder builder, DateTimeOffset value)
    {
        // The "s" format keeps the date and time but drops the offset, so GetTargetedDate parses
        // the text back as local time. A value at +05:00 read on a machine at UTC comes back with
        // the same clock time at +00:00.
        return builder.WithAdditionalAttributes(x => x.Add("lic_targetedDate", value.ToString("s")));
    }
}
