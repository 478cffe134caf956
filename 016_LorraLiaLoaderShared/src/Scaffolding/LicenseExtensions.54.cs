/*
 * Reads and writes the extra attributes of a Standard.Licensing license. The builder methods store
 * values under fixed keys, and the getter and validation methods read them back. The validation
 * helpers plug into the library's chain and record a failure when a key or a parseable license
 * type is missing. Writers and readers pair by key rather than by name: WithLicensee fills
 * GetLicenseeEmail, WithQuantity feeds GetQuantity, WithMaxUsers feeds GetMaxUsers, and
 * WithExpiration writes what GetIssueDate parses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using TordaLor;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    /// <summary>
    /// Passes only when the license has an attribute named exactly key; otherwise the recorded
    /// failure names the key.
    /// </summary>
    public static IValidationChain AssertLicenseKey(this IStartValidationChain validationChain, License license, string key)
    {
        return validationChain.AssertThat(_ => license.AdditionalAttributes.Contains(key), new GeneralValidationFailure
        {
            Message = $"Key {key} is not licensed",
            HowToResolve = "Request a license that includes this key"
        });
    }
    
    /// <summary>
    /// Passes when the ConstantFive value parses as an EyeLicenseType; Enum.TryParse also accepts a
    /// numeric string. The message shows the name ConstantFive, not its value.
    /// </summary>
    public static IValidationChain AssertLicense(this IStartValidationChain validationChain, License license)
    {
        return validationChain.AssertThat(_ => Enum.TryParse<EyeLicenseType>(license.AdditionalAttributes.Get(ConstantFive), out _), new GeneralValidationFailure
        {
            Message = $"Couldn't get {nameof(ConstantFive)} from license {license.Id}",
            HowToResolve = "Request a new license"
        });
    }
    
    /// <summary>
    /// Keys shared by the writers and readers below; a reader finds only values written under the
    /// same key, so renaming one stops licenses built with the old key from being read.
    /// </summary>
    public static readonly string ConstantOne = "UserNameProperty";
    public static readonly string ConstantTwo = "OwnerMachineNameProperty";
    public static readonly string ConstantThree = "OwnerMachineHostIpProperty";
    public static readonly string ConstantFour = "OwnerMachineEnvInfoProperty";
    public static readonly string ConstantFive = "LicenseTypeProperty";
    public static readonly string ConstantSix = "ExpireDateProperty";
    public static readonly string ConstantSeven = "AppVersionProperty";

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeName(this License license) => license.AdditionalAttributes.Get(ConstantOne);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string GetLicenseeEmail(this License license) => license.AdditionalAttributes.Get(ConstantTwo);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetIssueDate(this License license)
    {
        var expireDateEncoded = license.AdditionalAttributes.Contains(ConstantSix) 
            ? license.AdditionalAttributes.Get(ConstantSix)
            : throw new NotSupportedException($"Cannot get {nameof(ConstantSix)} from License");
        var expireDateTicks = long.Parse(expireDateEncoded);
        // The ticks came from UtcTicks, so a zero offset rebuilds the same instant: 14:00+02:00 is
        // stored as 12:00 UTC ticks and read back as 12:00+00:00.
        var expireDateOffset = new DateTimeOffset(expireDateTicks, TimeSpan.Zero);
        return expireDateOffset;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset GetExpirationDate(this License license) => license.Expiration;
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EyeLicenseType GetLicenseType(this License license) => Enum.TryParse<EyeLicenseType>(license.AdditionalAttributes.Get(ConstantFive), out var licenseType) ? licenseType : throw new NotSupportedException($"Couldn't get {nameof(ConstantFive)} with value {license.AdditionalAttributes.Get(ConstantFive)} from license {license}");
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license) => new Dictionary<string, string>(license.AdditionalAttributes.GetAll());
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetQuantity(this License license) => license.AdditionalAttributes.Contains(ExtraLicenseConstants.MaxUsers) ? int.Parse(license.AdditionalAttributes.Get(ExtraLicenseConstants.MaxUsers)) : 0;
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetMaxUsers(this License license) => license.AdditionalAttributes.Contains(ExtraLicenseConstants.MaxMachines) ? int.Parse(license.AdditionalAttributes.Get(ExtraLicenseConstants.MaxMachines)) : 0;
    /// <summary>
    /// Prepends ProxyPrefix, so callers pass the bare name; returns an empty string when absent.
    /// </summary>
    public static string GetAdditionalAttribute(this License license, string key) => license.AdditionalAttributes.Contains(ExtraLicenseConstants.ProxyPrefix + key) ? license.AdditionalAttributes.Get(ExtraLicenseConstants.ProxyPrefix + key) : "";
    
    /// <summary>
    /// Stores the enum member's name, which GetLicenseType parses back.
    /// </summary>
    public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType) => builder.WithAdditionalAttribute(ConstantFive, licenseType.ToString());
    public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version) => builder.WithAdditionalAttribute(ExtraLicenseConstants.AllowedVersion, version.ToNormalizedString());
    public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int maxUsers) => builder.WithAdditionalAttribute(ExtraLicenseConstants.MaxUsers, maxUsers.ToString());
    public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int maxMachines) => builder.WithAdditionalAttribute(ExtraLicenseConstants.MaxMachines, maxMachines.ToString());
    public static ILicenseBuilder WithRevision(this ILicenseBuilder builder, int major) => builder.WithAdditionalAttribute(ExtraLicenseConstants.AllowedMajorVersion, major.ToString());
    public static ILicenseBuilder WithAppVersion(this ILicenseBuilder builder, Version version) => builder.WithAdditionalAttribute(ConstantSeven, version.ToNormalizedString());
    /// <summary>
    /// Writes userName under ConstantOne and machineName under ConstantTwo on the same builder.
    /// </summary>
    public static ILicenseBuilder WithLicensee(this ILicenseBuilder builder, string userName, string machineName) => builder.WithAdditionalAttribute(ConstantOne, userName).WithAdditionalAttribute(ConstantTwo, machineName);
    /// <summary>
    /// Every writer above funnels through here, adding one pair through the library's attribute
    /// callback.
    /// </summary>
    public static ILicenseBuilder WithAdditionalAttribute(this ILicenseBuilder builder, string key, string value) => builder.WithAdditionalAttributes(attributes => attributes.Add(key, value));

    public static ILicenseBuilder WithExpiration(this ILicenseBuilder licenseBuilder, DateTimeOffset expiresAt)
    {
        // Storing UTC ticks lets GetIssueDate rebuild the instant whatever offset the caller used.
        var expireDateTicks = expiresAt.UtcTicks;
        return licenseBuilder.WithAdditionalAttribute(ConstantSix, expireDateTicks.ToString());
    }
}
