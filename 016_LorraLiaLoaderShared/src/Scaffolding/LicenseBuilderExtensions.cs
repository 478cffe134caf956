using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reflection;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseBuilderExtensions
    {
        public static readonly string ReservedValueOne;
        public static readonly string ReservedValueTwo;
        public static readonly string ReservedValueThree;
        public static readonly string ReservedValueFour;
        public static readonly string ReservedValueFive;
        public static readonly string ReservedValueSix;
        public static readonly string ReservedValueSeven;
        public static readonly string ReservedValueEight;

        public static IValidationChain ValidateWithKey(this IStartValidationChain src, License license, string publicKey)
        {
            return src.ValidateLicense(license).And().Signature(publicKey);
        }

        public static IValidationChain ValidateLicense(this IStartValidationChain src, License license)
        {
            return src.AssertThat(
                _ => license.GetExpirationDate() > DateTimeOffset.UtcNow,
                new LicenseExpiredValidationFailure
                {
                    Message = "License has expired",
                    HowToResolve = "Renew the license"
                });
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License src) =>
            Version.TryParse(src.ProductFeatures.Get(LorraLiaValidationRules.ProductVersionKey), out var version) ? version : new Version(0, 0, 0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License src) => src.AdditionalAttributes.Get(nameof(ServerUtils.HardwareId));
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License src) => src.Expiration == default(DateTime)
            ? DateTimeOffset.MaxValue
            : src.Expiration;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License src) =>
            DateTimeOffset.TryParse(src.AdditionalAttributes.Get(LorraLiaValidationRules.IssueDateKey), out var value) ? value : default;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset ReadExpirationDate(this ILicenseBuilder src) => PeekLicense(src).GetExpirationDate();
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License src) => EyeLicenseType.FromName(src.Type.ToString());

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType ReadLicenseType(this ILicenseBuilder src) => PeekLicense(src).GetLicenseType();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License src)
        {
            return src.AdditionalAttributes.GetAll().ToImmutableDictionary();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License src) =>
            int.TryParse(src.AdditionalAttributes.Get(LorraLiaValidationRules.AssembliesCountKey), out var value) ? value : 0;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxActivations(this License src) =>
            int.TryParse(src.AdditionalAttributes.Get(LorraLiaValidationRules.MaxInstancesKey), out var value) ? value : 0;
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseId(this License src) =>
            src.AdditionalAttributes.Get(LorraLiaValidationRules.OwnerIdKey);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ReadLicenseId(this ILicenseBuilder src) =>
            PeekLicense(src).GetLicenseId();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithProductName(this ILicenseBuilder src, string ownerId)
        {
            src.WithAdditionalAttributes(x => x.Add(LorraLiaValidationRules.OwnerIdKey, ownerId));
            return src;
        }
        
        public static string GetAttribute(this License src, string key)
        {
            return src.ProductFeatures.Get(key);
        }

        public static string ReadAttribute(this ILicenseBuilder src, string key)
        {
            return PeekLicense(src).GetAttribute(key);
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder src, EyeLicenseType value)
        {
            src.As(Enum.Parse<LicenseType>(value.Name));
            return src;
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder src, Version value)
        {
            src.WithProductFeatures(x => x.Add(LorraLiaValidationRules.ProductVersionKey, $"{value}"));
            return src;
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder src, int value)
        {
            src.WithAdditionalAttributes(x => x.Add(LorraLiaValidationRules.AssembliesCountKey, $"{value}"));
            return src;
        }
        
        public static ILicenseBuilder WithMaxActivations(this ILicenseBuilder src, int value)
        {
            src.WithAdditionalAttributes(x => x.Add(LorraLiaValidationRules.MaxInstancesKey, $"{value}"));
            return src;
        }

        public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder src, int value)
        {
            src.WithAdditionalAttributes(x => x.Add(LorraLiaValidationRules.MaxUsersKey, $"{value}"));
            return src;
        }
        
        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder src, Version value)
        {
            src.WithAdditionalAttributes(x => x.Add(LorraLiaValidationRules.UpdateModeKey, $"{value}"));
            return src;
        }
        
        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder src, DateTimeOffset value)
        {
            src.ExpiresAt(value.DateTime);
            return src;
        }

        private static License PeekLicense(ILicenseBuilder src)
        {
            return (License)src.GetType()
                .GetField("license", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(src);
        }
    }
}
