/*
 * Maps named license attributes onto typed values for Standard.Licensing licenses and builders.
 * Each private attribute field pairs a key with two conversion functions; getters on License call
 * ExtractValue, getters on ILicenseBuilder call GetCurrentValue, and the With methods call
 * ApplyValue and return the builder so calls can be chained. The validation helpers extend a
 * validation chain with an expiry assertion and, in one variant, a hardware id assertion. Method
 * names do not always match the key they touch: GetQuantity reads MaxProcessCount and
 * GetProductName reads MachineId, so follow the attribute field rather than the method name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class LicenseExtensions
    {
        /// <summary>
        /// The key comes from nameof the enum type, so renaming the EyeLicenseType type changes the
        /// key under which the value is stored and looked up.
        /// </summary>
        private const String LicenseTypeKey = nameof(EyeLicenseType);
        private const String ExpirationDateKey = "ExpirationDate";
        private const String LastUpdatedUtcKey = "LastUpdatedUtc";
        private const String MachineIdKey = "MachineId";
        private const String MaxProcessCountKey = "MaxProcessCount";
        private const String MaxSlotsCountKey = "MaxSlotsCount";
        private const String MinClientVersionKey = "MinClientVersion";
        private const String CustomerKey = "Customer";
        private const String MaxClientVersionKey = "MaxClientVersion";

        /// <summary>
        /// The second function turns a DateTimeOffset into its UTC DateTime; LastUpdatedUtc below
        /// uses the same conversions.
        /// </summary>
        private static readonly IPropertyLicenseAttribute<DateTimeOffset> ExpirationDateAttribute =
            PropertyLicenseAttribute.CreateForDateTimeOffset(ExpirationDateKey, x => x, x => x.UtcDateTime);

        private static readonly IPropertyLicenseAttribute<DateTimeOffset> LastUpdatedUtcAttribute =
            PropertyLicenseAttribute.CreateForDateTimeOffset(LastUpdatedUtcKey, x => x, x => x.UtcDateTime);
        
        /// <summary>
        /// The second function pads the id to at least six digits, so 42 becomes "000042"; the
        /// first parses it back through ParseAsLicenseId.
        /// </summary>
        private static readonly IPropertyLicenseAttribute<int> MachineIdAttribute =
            PropertyLicenseAttribute.CreateInt(MachineIdKey, x => x.ParseAsLicenseId(), x => x.ToString("D6"));

        /// <summary>
        /// MaxProcessCount and MaxSlotsCount use the same int conversions, differing only in their
        /// keys.
        /// </summary>
        private static readonly IPropertyLicenseAttribute<int> MaxProcessCountAttribute =
            PropertyLicenseAttribute.CreateInt(MaxProcessCountKey, x => (int)x, x => x);
        
        private static readonly IPropertyLicenseAttribute<int> MaxSlotsCountAttribute =
            PropertyLicenseAttribute.CreateInt(MaxSlotsCountKey, x => (int)x, x => x);
        
        /// <summary>
        /// Min and max client versions share conversions, and both write through Version.ToString.
        /// </summary>
        private static readonly IPropertyLicenseAttribute<Version> MinClientVersionAttribute =
            PropertyLicenseAttribute.Create(MinClientVersionKey, x => x, x => x.ToString());
        
        private static readonly IPropertyLicenseAttribute<Version> MaxClientVersionAttribute =
            PropertyLicenseAttribute.Create(MaxClientVersionKey, x => x, x => x.ToString());
        
        private static readonly IPropertyLicenseAttribute<string> CustomerAttribute =
            PropertyLicenseAttribute.createForString(CustomerKey, x => x, x => x);

        /// <summary>
        /// The type is parsed through ParseAsLicenseType and cast to the enum, and written back
        /// with the enum's ToString, which gives the member name.
        /// </summary>
        private static readonly IPropertyLicenseAttribute<EyeLicenseType> LicenseTypeAttribute = PropertyLicenseAttribute.Create(LicenseTypeKey, x => (EyeLicenseType) x.ParseAsLicenseType(), x => x.ToString());
        
        /// <summary>
        /// These eight public fields copy static members of PropertyLicenseAttribute once, when
        /// this class is initialized.
        /// </summary>
        public static readonly string ValidationKey1 = PropertyLicenseAttribute.forfcb;
        
        public static readonly string ValidationKey2 = PropertyLicenseAttribute.forfbw;
        public static readonly string ValidationKey3 = PropertyLicenseAttribute.forfbv;
        public static readonly string ValidationKey4 = PropertyLicenseAttribute.forfca;
        public static readonly string ValidationKey5 = PropertyLicenseAttribute.forfbz;
        public static readonly string ValidationKey6 = PropertyLicenseAttribute.forfby;
        public static readonly string ValidationKey7 = PropertyLicenseAttribute.forfbx;
        public static readonly string ValidationKey8 = PropertyLicenseAttribute.forfbu;

        /// <summary>
        /// Adds the expiry assertion, then checks the license against hardwareId; use
        /// ValidateLicense below when no machine binding needs checking.
        /// </summary>
        public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain chain, License license, string hardwareId)
        {
            return chain
                .AssertExpired(license)
                .AssertHwid(license, hardwareId);
        }
        
        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            return chain
                .AssertExpired(license);
        }
        
        /// <summary>
        /// AggressiveInlining only asks the JIT to inline these one-line accessors; results are the
        /// same without it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static Version GetLicenseVersion(this License license)
        {
            // Returns the MinClientVersion attribute; MaxClientVersion is a separate key.
            return MinClientVersionAttribute.ExtractValue(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static string GetLicenseeName(this License license)
        {
            return CustomerAttribute.ExtractValue(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            return ExpirationDateAttribute.ExtractValue(license);
        }        
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static DateTimeOffset GetCreationDate(this License license)
        {
            // Reads the LastUpdatedUtc key, so the creation date returned is the stored
            // last-update time.
            return LastUpdatedUtcAttribute.ExtractValue(license);
        }  
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder)
        {
            // Reads the value currently set on the builder, before any license is generated from
            // it.
            return ExpirationDateAttribute.GetCurrentValue(builder);
        }      
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static EyeLicenseType GetLicenseType(this License license)
        {
            return LicenseTypeAttribute.ExtractValue(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder)
        {
            return LicenseTypeAttribute.GetCurrentValue(builder);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            // Copies into a new dictionary, so the caller gets a snapshot separate from the
            // license's own attribute collection.
            return new Dictionary<string, string>(license.AdditionalAttributes.GetAll());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public static int GetQuantity(this License license)
        {
            // GetQuantity reads the MaxProcessCount key.
            return MaxProcessCountAttribute.ExtractValue(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license)
        {
            // GetMaxUsers reads the MaxSlotsCount key.
            return MaxSlotsCountAttribute.ExtractValue(license);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            // The parsed int is turned back into text with plain ToString, without the six-digit
            // padding used on write, so a stored "000042" comes back as "42".
            return MachineIdAttribute.ExtractValue(license).ToString();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderProductName(this ILicenseBuilder builder)
        {
            return MachineIdAttribute.GetCurrentValue(builder).ToString();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithCustomerName(this ILicenseBuilder builder, string Customer)
        {
            // Writes the Customer key, which GetLicenseeName reads back.
            return CustomerAttribute.ApplyValue(builder, Customer);
        }

        /// <summary>
        /// Reads any key as its raw string, with no typed parsing.
        /// </summary>
        public static string GetAttribute(this License license, string attributeName)
        {
            return PropertyLicenseAttribute.ExtractString(license, attributeName);
        }
        
        public static string GetBuilderAttribute(this ILicenseBuilder builder, string attributeName)
        {
            // Builder counterpart of GetAttribute, reading the raw string by key.
            return PropertyLicenseAttribute.GetCurrentValue(builder, attributeName);
        }

        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            return LicenseTypeAttribute.ApplyValue(builder, licenseType);
        }

        public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version version)
        {
            return MinClientVersionAttribute.ApplyValue(builder, version);
        }

        /// <summary>
        /// WithQuantity writes MaxProcessCount, the key GetQuantity reads.
        /// </summary>
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int MaxProcessCount)
        {
            return MaxProcessCountAttribute.ApplyValue(builder, MaxProcessCount);
        }

        public static ILicenseBuilder WithUsers(this ILicenseBuilder builder, int MaxSlotsCount)
        {
            return MaxSlotsCountAttribute.ApplyValue(builder, MaxSlotsCount);
        }

        /// <summary>
        /// WithDevices writes MachineId, the key that GetProductName and GetBuilderProductName
        /// read.
        /// </summary>
        public static ILicenseBuilder WithDevices(this ILicenseBuilder builder, int MachineId)
        {
            return MachineIdAttribute.ApplyValue(builder, MachineId);
        }

        /// <summary>
        /// No typed getter here reads MaxClientVersion; GetAttribute with the key
        /// "MaxClientVersion" returns its raw string.
        /// </summary>
        public static ILicenseBuilder WithMaxVersion(this ILicenseBuilder builder, Version maxVersion)
        {
            return MaxClientVersionAttribute.ApplyValue(builder, maxVersion);
        }

        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset ExpirationDate)
        {
            // GetExpirationDate and GetBuilderExpirationDate read this same key back.
            return ExpirationDateAttribute.ApplyValue(builder, ExpirationDate);
        }
    }
}
