/*
 * Names the custom license attributes and provides paired extension methods that write them on an
 * ILicenseBuilder and read them back from a License or a builder. Writers turn each value into a
 * string under one of the field-name constants, and readers fetch that same key, so a reader finds
 * only what a writer stored under the identical constant. Two helpers add a uid assertion to a
 * validation chain. The Decrypt pair passes the stored license-version text together with a
 * private key to With.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Standard.Licensing;
using Standard.Licensing.Validation;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseFactory
{
    /// <summary>
    /// These names are the attribute keys shared by the writers and readers below. Renaming one
    /// makes the matching reader look under a key that licenses written with the old name do not
    /// have.
    /// </summary>
    public static readonly string ExpirationDateField = "ExpirationDate";
    public static readonly string CreationDateField = "CreationDate";
    public static readonly string LicenseTypeField = "LicenseType";
    public static readonly string LicenseVersionField = "LicenseVersion";
    
    public static readonly string MaxDailyLaunchesField = "MaxDailyLaunches";
    public static readonly string MaxSimultaneousLaunchesField = "MaxSimultaneousLaunches";
    public static readonly string CustomerNameField = "CustomerName";
    public static readonly string CustomFieldsField = "CustomFields";

    public static IValidationChain MatchesUid(this IStartValidationChain validationChain, License license, string uid)
    {
        return validationChain.Assert(license.MatchesUid(uid), "License does not match the specified uid");
    }

    public static IValidationChain MatchesUid(this IStartValidationChain validationChain, License license)
    {
        return validationChain.MatchesUid(license, license.Uid);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Version AcceptableLicensingVersion(this License license)
    {
        // new Version throws when the stored text is null or not in major.minor[.build[.revision]]
        // form. A builder given Version(1, 2) stores "1.2", which reads back as 1.2.
        return new Version(license.AccessAs<string>(LicenseVersionField));
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string CustomerName(this License license)
    {
        return license.AccessAs<string>(CustomerNameField);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset ExpirationDate(this License license)
    {
        return license.AccessAs<DateTimeOffset>(ExpirationDateField);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset CreationDate(this License license)
    {
        return license.AccessAs<DateTimeOffset>(CreationDateField);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset ExpirationDate(this ILicenseBuilder builder)
    {
        return builder.Get(data => (DateTimeOffset) data[ExpirationDateField]);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType LicenseType(this License license)
    {
        return license.AccessAs<EyeLicenseType>(LicenseTypeField);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType LicenseType(this ILicenseBuilder builder)
    {
        return builder.Get(x => (EyeLicenseType) x[LicenseTypeField]);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> CustomFields(this License license)
    {
        return license.AccessAs<IReadOnlyDictionary<string, string>>(CustomFieldsField);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int MaxDailyLaunches(this License license)
    {
        return license.AccessAs<int>(MaxDailyLaunchesField);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int MaxSimultaneousLaunches(this License license)
    {
        return license.AccessAs<int>(MaxSimultaneousLaunchesField);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string CustomerEmail(this License license)
    {
        // The null-conditional returns null instead of throwing when the license has no Customer.
        return license.Customer?.Email;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string CustomerName(this ILicenseBuilder builder)
    {
        return builder.Get(x => (string) x[CustomerNameField]);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ILicenseBuilder CustomerName(this ILicenseBuilder builder, string customerName)
    {
        return builder.WithAdditionalAttributes(x => x.Add(CustomerNameField, customerName));
    }

    public static string Decrypt(this License license, string privateKey)
    {
        // Both Decrypt overloads read the LicenseVersion attribute, so they depend on
        // LicenseVersion or LicensingVersion having set it first; either writer stores under the
        // same key.
        return license.With(license.AccessAs<string>(LicenseVersionField), privateKey);
    }

    public static string Decrypt(this ILicenseBuilder builder, string privateKey)
    {
        return builder.With(builder.Get(x => (string) x[LicenseVersionField]), privateKey);
    }

    public static ILicenseBuilder LicenseType(this ILicenseBuilder builder, EyeLicenseType value)
    {
        // The enum is stored as the text from ToString, which is the member name for a defined
        // value.
        return builder.WithAdditionalAttributes(x => x.Add(LicenseTypeField, value.ToString()));
    }

    public static ILicenseBuilder LicenseVersion(this ILicenseBuilder builder, Version value)
    {
        return builder.WithAdditionalAttributes(x => x.Add(LicenseVersionField, value.ToString()));
    }

    public static ILicenseBuilder MaxDayLaunches(this ILicenseBuilder builder, int maxDayLaunches)
    {
        // The method is named MaxDayLaunches but writes under MaxDailyLaunchesField, which
        // MaxDailyLaunches reads. Invariant culture keeps the digits and minus sign the same on
        // every machine, so 5 is stored as "5" and -1 as "-1".
        return builder.WithAdditionalAttributes(x => x.Add(MaxDailyLaunchesField, maxDayLaunches.ToString(CultureInfo.InvariantCulture)));
    }

    public static ILicenseBuilder MaxSimultaneousLaunches(this ILicenseBuilder builder, int maxSimultaneousLaunches)
    {
        return builder.WithAdditionalAttributes(x => x.Add(MaxSimultaneousLaunchesField, maxSimultaneousLaunches.ToString(CultureInfo.InvariantCulture)));
    }

    public static ILicenseBuilder MaxUtilization(this ILicenseBuilder builder, int maxUtilization)
    {
        // Unlike the other writers, this one uses the library's own maximum-utilization setting
        // rather than an additional attribute.
        return builder.WithMaximumUtilization(maxUtilization);
    }

    public static ILicenseBuilder LicensingVersion(this ILicenseBuilder builder, Version licensingVersion)
    {
        // Writes the same key as LicenseVersion, so the two setters can be used interchangeably.
        return builder.WithAdditionalAttributes(x => x.Add(LicenseVersionField, licensingVersion.ToString()));
    }

    public static ILicenseBuilder ExpirationDate(this ILicenseBuilder builder, DateTimeOffset expirationDate)
    {
        // The round-trip "O" format keeps the offset and full tick precision, so parsing the text
        // gives back the same DateTimeOffset.
        return builder.WithAdditionalAttributes(x => x.Add(ExpirationDateField, expirationDate.ToString("O", CultureInfo.InvariantCulture)));
    }
}
