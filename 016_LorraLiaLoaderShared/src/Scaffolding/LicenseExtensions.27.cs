using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Reads and writes license attributes stored as string pairs, so every typed value is parsed
    /// back from text.
    /// </summary>
    public static class LicenseExtensions
    {
        public static readonly string ValidationKeyOne = "Expired";
        public static readonly string ValidationKeyTwo = "Version";
        public static readonly string ValidationKeyThree = "Level";
        
        public static readonly string ValidationKeyFour = "Hwid1";
        public static readonly string ValidationKeyFive = "Hwid2";
        public static readonly string ValidationKeySix = "Hwid3";
        public static readonly string ValidationKeySeven = "Hwid4";
        public static readonly string ValidationKeyEight = "HwidSlots";
        
        public static IValidationChain ValidateWithKey(this IStartValidationChain chain, License license, string mainModuleHwid)
        {
            return chain.Hwid(mainModuleHwid);
        }
        
        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            // The check runs against local time, so a license counts as expired once its
            // expiration is not strictly later than now.
            return chain.And<Exceptions.LicenseNotActivatedException>(()=> license.Expiration > DateTime.Now);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static System.Version GetProductVersion(this License license) => license.Ext(ValidationKeyTwo)?.Map(x => System.Version.Parse(x)) ?? default;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license) => license.GetAdditionalAttributeValue("MachineId") ?? default;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license) => license.Ext("StartDate")?.Map(x => DateTimeOffset.Parse(x)) ?? DateTimeOffset.MinValue;
       
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license) => license.Ext(ValidationKeyOne)?.Map(x => DateTimeOffset.Parse(x)) ?? DateTimeOffset.MinValue;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license) => license.Ext(ValidationKeyThree)?.Map(x => (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), x)) ?? EyeLicenseType.Trial;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder license) => license.Ext(ValidationKeyThree)?.Map(x => (EyeLicenseType)Enum.Parse(typeof(EyeLicenseType), x)) ?? EyeLicenseType.Trial;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalData(this License license) => license.ExtLs(ValidationKeyFour, ValidationKeyFive, ValidationKeySix, ValidationKeySeven).ToDictionary(x => x.Key, x => x.Value);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetUserLimit(this License license) => license.GetAdditionalAttributeValue("SeatsCount")?.Map(x => int.TryParse(x, out var seats) ? seats : 1) ?? 1;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetDeviceLimit(this License license) => license.GetAdditionalAttributeValue(ValidationKeyEight)?.Map(x => int.TryParse(x, out var limit) ? limit : 1) ?? 1;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeEmail(this License license) => license.GetAdditionalAttributeValue("ProductCode");
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderLicenseeName(this ILicenseBuilder license) => license.GetAdditionalAttributeValue("ProductCode");
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder license, string productCode) => license.WithAdditionalAttribute("ProductCode", productCode);
        
        /// <summary>
        /// Stored as the enum name, for example "Trial", which is the form Enum.Parse in
        /// GetLicenseType expects.
        /// </summary>
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder license, EyeLicenseType type) => license.WithAdditionalAttribute(ValidationKeyThree, $"{type}");
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder license, System.Version version) => license.WithAdditionalAttribute(ValidationKeyTwo, $"{version}");
        
        public static ILicenseBuilder WithDeviceLimit(this ILicenseBuilder license, int hwidSlots) => license.WithAdditionalAttribute(ValidationKeyEight, $"{hwidSlots}");
        
        public static ILicenseBuilder WithUserLimit(this ILicenseBuilder license, int seatsCount) => license.WithAdditionalAttribute("SeatsCount", $"{seatsCount}");
        
        public static ILicenseBuilder WithFeatureLevel(this ILicenseBuilder license, int hwids) => license.WithAdditionalAttribute("HwidSlots", $"{hwids}");
        
        /// <summary>
        /// Written with the current culture's default format and read back with
        /// DateTimeOffset.Parse, so both sides need compatible culture settings.
        /// </summary>
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder license, DateTimeOffset expiration) => license.WithAdditionalAttribute("StartDate", $"{expiration}");

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder license) => license.ExpirationDate;
    }
}
