/*
 * Stores license data as string attributes on Standard.Licensing licenses and builders: version,
 * lock type, license type, limits, machine name and expiry. Each With method writes one value
 * under one LicenseDataKey name, and the matching Get method reads that value back and parses it.
 * A value round-trips only when the writer and the reader share a key and a format. The Assert
 * methods add the version check to a validation chain.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseValidationExtensions
    {
        /// <summary>
        /// Attribute names for each stored value. Getters and writers pair up by key; for example,
        /// WithMachineIdLimit and GetQuantity both use key 4.
        /// </summary>
        public static readonly string LicenseDataKey1;
        public static readonly string LicenseDataKey2;
        public static readonly string LicenseDataKey3;
        public static readonly string LicenseDataKey4;
        public static readonly string LicenseDataKey5;
        public static readonly string LicenseDataKey6;
        public static readonly string LicenseDataKey7;
        public static readonly string LicenseDataKey8;

        /// <summary>
        /// Versions are compared as strings, so a stored 1.2.0 fails against an allowed "1.2". The
        /// failure message calls GetProductVersion while the chain is being built, so a license
        /// without a parsable version throws here instead of failing validation.
        /// </summary>
        public static IValidationChain AssertVersion(this IStartValidationChain chain, License license, string version)
        {
            return chain.AssertThat(
                _ => license.GetProductVersion()?.ToString() == version,
                new GeneralValidationFailure
                {
                    Message = string.Format("License Version {0} is not allowed. Only versions {1} can be loaded.", license.GetProductVersion(), version)
                });
        }

        public static IValidationChain AssertCurrentVersion(this IStartValidationChain chain, License license)
        {
            // Checks against LicenseExtensions.Version with the same exact string comparison.
            return chain.AssertVersion(license, LicenseExtensions.Version);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // Version.Parse throws when the attribute is missing or malformed.
            return Version.Parse(attributes.Get(LicenseValidationExtensions.LicenseDataKey1));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLockType(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // Returns the raw lock-type text, which ValidateMachineName compares with the
            // MachineNameLocked name.
            return attributes.Get(LicenseValidationExtensions.LicenseDataKey2);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetValidUntil(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // Reads the same key-8 value as GetExpirationDate.
            return DateTimeOffset.Parse(attributes.Get(LicenseDataKey8));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // WithExpirationDate writes this value in round-trip "O" format, which keeps the
            // offset and full precision, so parsing returns the instant that was written.
            return DateTimeOffset.Parse(attributes.Get(LicenseDataKey8));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder)
        {
            var attributes = builder.AdditionalAttributes;
            return DateTimeOffset.Parse(attributes.Get(LicenseDataKey8));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // Enum.Parse throws on a missing or unknown name. WithLicenseType stores the member's
            // ToString text, which parses back to the same member.
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), attributes.Get(LicenseValidationExtensions.LicenseDataKey7));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder)
        {
            var attributes = builder.AdditionalAttributes;
            return (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), attributes.Get(LicenseValidationExtensions.LicenseDataKey7));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAttributes(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // Copies the attributes into an immutable dictionary, so callers cannot change the
            // returned map.
            return attributes.GetAll().ToImmutableDictionary(x => x.Key, x => x.Value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // WithMachineIdLimit writes key 4. int.Parse throws if the value is absent or not a
            // whole number.
            return int.Parse(attributes.Get(LicenseValidationExtensions.LicenseDataKey4));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetProcessIdLimit(this License license)
        {
            var attributes = license.AdditionalAttributes;
            // WithUsageLimit and WithMaxDevices both write key 5, so this reads the limit set by
            // either of them.
            return int.Parse(attributes.Get(LicenseValidationExtensions.LicenseDataKey5));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetMachineName(this License license)
        {
            var attributes = license.AdditionalAttributes;
            return attributes.Get(LicenseValidationExtensions.LicenseDataKey6);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductId(this ILicenseBuilder builder)
        {
            var attributes = builder.AdditionalAttributes;
            // Reads key 6, the value that WithMachineName writes and GetMachineName reads.
            return attributes.Get(LicenseValidationExtensions.LicenseDataKey6);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithMachineName(this ILicenseBuilder builder, string machineName)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseValidationExtensions.LicenseDataKey6, machineName } });
        }

        public static string ValidateMachineName(this License license, string machineName)
        {
            // An empty result means the license passes and a message means it fails. Only the
            // MachineNameLocked lock type is checked: with a stored name of PC1 and a target of
            // PC2 a message is returned, while any other lock type returns empty.
            return license.GetLockType() == EyeLicenseType.MachineNameLocked.ToString()
                ? license.GetMachineName() == machineName
                    ? string.Empty
                    : $"Failed to load license {license.Id} with type {license.GetLockType()} and MachineName={license.GetMachineName()}, target machine name {machineName} does not match"
                : string.Empty;
        }

        public static string GetBuilderFeature(this ILicenseBuilder builder, string feature)
        {
            // Combines the raw version text, the parsed license type and the key-6 name into one
            // line. GetBuilderLicenseType throws until key 7 is set, so call WithLicenseType
            // first.
            return $"Version: {builder.AdditionalAttributes.Get(LicenseValidationExtensions.LicenseDataKey1)}, Lock Type: {builder.GetBuilderLicenseType()}, Machine Name: {builder.GetBuilderProductId()}";
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseValidationExtensions.LicenseDataKey7, licenseType.ToString() } });
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
        {
            // Stores Version.ToString, so a version built as 1.2 is kept as "1.2" and matches only
            // "1.2" in AssertVersion.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseValidationExtensions.LicenseDataKey1, version.ToString() } });
        }

        public static ILicenseBuilder WithMachineIdLimit(this ILicenseBuilder builder, int limit)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseValidationExtensions.LicenseDataKey4, limit.ToString() } });
        }

        public static ILicenseBuilder WithUsageLimit(this ILicenseBuilder builder, int limit)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseValidationExtensions.LicenseDataKey5, limit.ToString() } });
        }

        public static ILicenseBuilder WithMaxDevices(this ILicenseBuilder builder, int limit)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseValidationExtensions.LicenseDataKey5, limit.ToString() } });
        }

        public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseValidationExtensions.LicenseDataKey1, version.ToString() } });
        }

        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset expirationDate)
        {
            // The "O" format is the one the expiration getters parse back.
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { LicenseDataKey8, expirationDate.ToString("O") } });
        }
    }
}
