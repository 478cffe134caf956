/*
 * Reads and writes the custom attributes of a Standard.Licensing license as strings, keyed by the
 * names below or by EyeLicense member names. Builder setters store each value as text, and the
 * matching readers parse it back, substituting a default when the attribute is missing or
 * unparseable. The two AssertClientVersion overloads add a validation step that compares the
 * license's stored client version with a required one. All readers go through
 * GetCustomFeatureValueOrDefault.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// Attribute keys used in the license; the other keys come from nameof on EyeLicense
        /// members, so the key is for example "DataJson".
        /// </summary>
        public static readonly string LicenseTypeFeatureName = "LicenseType";
        public static readonly string ClientVersionFeatureName = "ClientVersion";
        public static readonly string StabilityFeatureName = "Stability";
        public static readonly string MacroSharingEnabledFeatureName = "MacroSharing";
        public static readonly string MacroSharingDonorEnabledFeatureName = "MacroSharingDonor";
        public static readonly string MacroSharingAdminEnabledFeatureName = "MacroSharingAdmin";

        /// <summary>
        /// The lambda returns null when the license version is at least the required one, and a
        /// failure result otherwise. Parsing uses System.Version, where omitted parts rank below
        /// zero: a license storing "1.2" fails a requirement of "1.2.0". A required or stored
        /// string that is not a valid version, including a null requirement, is caught and reported
        /// as LicenseVersionFormException instead of throwing.
        /// </summary>
        public static IValidationChain AssertClientVersion(this IStartValidationChain chain, License license, string requiredClientVersion)
        {
            return chain.AssertThat(
                x =>
                {
                    try
                    {
                        var requiredVersion = new Version(requiredClientVersion);
                        var licenseVersion = new Version(x.ClientVersion());
                        if (licenseVersion < requiredVersion)
                        {
                            return new FailureValidationResult("Validation failed", InvalidLicenseWithClientVersionException.Create(license, requiredVersion));
                        }

                        return null;
                    }
                    catch (Exception e)
                    {
                        return new FailureValidationResult("Validation failed", new LicenseVersionFormException("Failed to parse client version", e));
                    }
                });
        }
        
        /// <summary>
        /// Same check, with LicenseValidator.LoaderClientVersion as the required version.
        /// </summary>
        public static IValidationChain AssertClientVersion(this IStartValidationChain chain, License license)
        {
            return chain.AssertThat(
                x =>
                {
                    try
                    {
                        var requiredVersion = new Version(LicenseValidator.LoaderClientVersion);
                        var licenseVersion = new Version(x.ClientVersion());
                        if (licenseVersion < requiredVersion)
                        {
                            return new FailureValidationResult("Validation failed", InvalidLicenseWithClientVersionException.Create(license, requiredVersion));
                        }

                        return null;
                    }
                    catch (Exception e)
                    {
                        return new FailureValidationResult("Validation failed", new LicenseVersionFormException("Failed to parse client version", e));
                    }
                });
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ClientVersion(this License license)
        {
            return license.GetCustomFeatureValueOrDefault(ClientVersionFeatureName) ?? "1.0.0.0";
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string? DataJson(this License license)
        {
            return license.GetCustomFeatureValueOrDefault(nameof(EyeLicense.DataJson));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset CreatedAt(this License license)
        {
            // A missing or unparseable date gives the current time, so repeated calls on such a
            // license return different values; parsing follows the current culture.
            return DateTimeOffset.TryParse(license.GetCustomFeatureValueOrDefault(nameof(EyeLicense.CreatedAt)), out var result)
                ? result
                : DateTimeOffset.Now;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset UpdatedAt(this License license)
        {
            return DateTimeOffset.TryParse(license.GetCustomFeatureValueOrDefault(nameof(EyeLicense.UpdatedAt)), out var result)
                ? result
                : DateTimeOffset.Now;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType Type(this License license)
        {
            var value = license.GetCustomFeatureValueOrDefault(LicenseTypeFeatureName);
            // Only numeric text is accepted, so a name such as "LorraLiaOld" falls back.
            // Enum.TryParse accepts any integer, so "99" is cast even if no member has that value.
            if (!int.TryParse(value, out var licenseType) || !Enum.TryParse(typeof(EyeLicenseType), value, out var result))
            {
                // A missing attribute is null, fails int.TryParse and also ends here.
                return EyeLicenseType.LorraLiaOld;
            }
            
            return (EyeLicenseType)result;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> CachedHeaders(this License license)
        {
            var headers = new Dictionary<string, string>();
            // Expects header lines separated by "\r", each written as "name: value"; for "Accept:
            // text\rHost: x" this yields two entries.
            var values = license.GetCustomFeatureValueOrDefault(nameof(EyeLicense.CachedHeaders));
            if (string.IsNullOrEmpty(values))
            {
                return headers;
            }

            var items = values.Split("\r");
            foreach (var item in items)
            {
                var splitResult = item.Split(": ");
                // Lines without the separator, or with a second ": " inside the value such as "A:
                // b: c", are skipped; a repeated name keeps its last value.
                if (splitResult.Length != 2)
                {
                    continue;
                }

                headers[splitResult[0]] = splitResult[1];
            }
            return headers;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Reason(this License license)
        {
            var value = license.GetCustomFeatureValueOrDefault(nameof(EyeLicense.Reason));
            // Missing and non-numeric values both read as 0, indistinguishable from a stored 0.
            return int.TryParse(value, out var result) ? result : 0;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Status(this License license)
        {
            var value = license.GetCustomFeatureValueOrDefault(nameof(EyeLicense.Status));
            // Same fallback to 0 as Reason.
            return int.TryParse(value, out var result) ? result : 0;
        }
        
        public static string? GetCustomFeatureValueOrDefault(this License license, string key)
        {
            // When the key is absent TryGetValue leaves value at null, which every reader above
            // treats as the missing case.
            license.AdditionalAttributes.Dictionary.TryGetValue(key, out var value);
            return value;
        }
        
        public static ILicenseBuilder SetLicenseTypeFeature(this ILicenseBuilder builder, EyeLicenseType value)
        {
            // Stored as the enum's integer text, which is the only form Type() accepts back.
            return builder.WithAdditionalAttributes(x => x[LicenseTypeFeatureName] = $"{(int)value}");
        }
        
        public static ILicenseBuilder SetStabilityFeature(this ILicenseBuilder builder, Version value)
        {
            return builder.WithAdditionalAttributes(x => x[StabilityFeatureName] = $"{value}");
        }
        
        public static ILicenseBuilder SetMacroSharingFeature(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(x => x[MacroSharingEnabledFeatureName] = $"{value}");
        }
        
        public static ILicenseBuilder SetMacroSharingAdminFeature(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(x => x[MacroSharingAdminEnabledFeatureName] = $"{value}");
        }
        
        public static ILicenseBuilder SetMacroSharingDonorFeature(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(x => x[MacroSharingDonorEnabledFeatureName] = $"{value}");
        }
        
        public static ILicenseBuilder SetClientVersionFeature(this ILicenseBuilder builder, Version value)
        {
            // A Version built from two parts is written as "1.2", which AssertClientVersion then
            // ranks below "1.2.0".
            return builder.WithAdditionalAttributes(x => x[ClientVersionFeatureName] = $"{value}");
        }
        
        public static ILicenseBuilder SetCustomFeatureFeature(this ILicenseBuilder builder, string key, string value)
        {
            return builder.WithAdditionalAttributes(x => x[key] = $"{value}");
        }
        
        public static ILicenseBuilder SetCachedHeadersFeature(this ILicenseBuilder builder, string key, string value)
        {
            // Writes a single "name: value" line in the format CachedHeaders() reads; the key is
            // the string "CachedHeaders".
            builder.SetCustomFeatureFeature(nameof(EyeLicense.CachedHeaders), $"{key}: {value}");
            return builder;
        }

        public static ILicenseBuilder SetExpiration(this ILicenseBuilder builder, DateTimeOffset value)
        {
            // DateTimeOffset.ToString() uses the current culture's format, so the stored text
            // depends on the machine that builds the license.
            return builder.WithAdditionalAttributes(x => x[nameof(EyeLicense.ExpireAt)] = value.ToString());
        }
    }
}
