/*
 * Holds the shared extension helpers used on both sides of the gRPC calls. The gRPC helpers write
 * and read the license string, the app version and the user culture as call metadata under fixed
 * keys, so each Set method and its Get counterpart must keep the same key and text format. The JWT
 * helpers pull the license and hwid claims out of a token payload. The license helpers store typed
 * values as text in Standard.Licensing additional attributes, parse them back on read, and can
 * also read values back from a builder before the license is generated. The hashing helpers turn
 * input into a lowercase MD5 hex digest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using Google.Protobuf;
using Grpc.Core;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        /// <summary>
        /// The reading and subscription behaviour lives in StreamObservable, which receives the
        /// reader as is.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> grpcReader)
        {
            return new StreamObservable<T>(grpcReader);
        }
        
        /// <summary>
        /// Returns null when there is no "license" entry.
        /// </summary>
        public static string GetString(this Metadata metadata)
        {
            return metadata.Get("license")?.Value;
        }
        
        public static Version GetVersion(this Metadata metadata)
        {
            // A missing or unparsable "app_version" yields new Version(), that is 0.0, so callers
            // cannot tell an absent header from a real 0.0.
            return Version.TryParse(metadata.Get("app_version")?.Value, out var result) ? result : new Version();
        }

        /// <summary>
        /// Metadata.Add appends, so calling this twice leaves two "license" entries instead of
        /// replacing the first.
        /// </summary>
        public static void SetString(this Metadata metadata, string value)
        {
            metadata.Add("license", value);
        }

        public static void SetVersion(this Metadata metadata, Version version)
        {
            metadata.Add("app_version", version.ToString());
        }

        public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            // For en-US this writes "English (United States) (en-US)"; GetCulture depends on the
            // culture name sitting in the last pair of parentheses.
            metadata.Add("user_culture", $"{cultureInfo.EnglishName} ({cultureInfo.Name})");
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var cultureInfo = metadata.Get("user_culture")?.Value;
            // LastIndexOf is used because the English name can contain its own parentheses; in the
            // en-US example the slice between the final "(" and ")" is "en-US".
            var nameStart = cultureInfo?.LastIndexOf('(') ?? -1;
            var nameEnd = cultureInfo?.LastIndexOf(')') ?? -1;
            // A missing header, or text without an opening parenthesis before the last closing
            // one, falls back to the invariant culture; "()" gives an empty name, which also maps
            // to the invariant culture, while an unknown name makes the CultureInfo constructor
            // throw.
            return nameStart >= 0 && nameEnd > nameStart
                ? new CultureInfo(cultureInfo.Substring(nameStart + 1, nameEnd - nameStart - 1))
                : CultureInfo.InvariantCulture;
        } 
    }
    
    public partial class StreamObservable<T> : IObservable<T>
    {
    }

    public partial class StreamSubscription<T> : IDisposable
    {
    }

    public static class JwtClaimExtensions
    {
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";
        
        public static string GetLicense(this JwtSecurityToken token)
        {
            // A missing claim gives the default pair, whose null Value makes the result null;
            // claim values that are not strings come back through ToString.
            return token.Payload.FirstOrDefault(x => x.Key == LicenseClaim).Value?.ToString();
        }

        public static string GetHwid(this JwtSecurityToken token)
        {
            return token.Payload.FirstOrDefault(x => x.Key == HwidClaim).Value?.ToString();
        }
    }
    
    public static partial class LicenseExtensions
    {
        /// <summary>
        /// The signature check comes first and the expiry check is joined to it with And(); this
        /// only builds the chain, and nothing is validated until the caller runs it.
        /// </summary>
        public static IValidationChain ValidateWithKey(
            this IStartValidationChain chain, License license, string publicKey)
        {
            return chain
                .Signature(publicKey)
                .And()
                .ValidateLicense(license);
        }

        public static IValidationChain ValidateLicense(this IStartValidationChain chain, License license)
        {
            // The check compares against the current local time, so a license without an
            // expiration attribute, which reads as the minimum DateTimeOffset, fails as expired;
            // the message takes its date from the license argument.
            return chain
                .AssertThat(x => x.GetExpirationDate() >= DateTimeOffset.Now,
                    new GeneralValidationFailure { Message = $"License expired at {license.GetExpirationDate()}" });
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License license)
        {
            // Returns null when the attribute is absent.
            return license.GetAttribute(ClaimProductVersion)?.To<Version>();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductName(this License license)
        {
            return license.GetAttribute(ClaimProductName);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetCreationDate(this License license)
        {
            // A missing attribute gives the default DateTimeOffset rather than null.
            return license.GetAttribute(ClaimCreationDate)?.To<DateTimeOffset>() ?? new DateTimeOffset();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License license)
        {
            return license.GetAttribute(ClaimExpirationDate)?.To<DateTimeOffset>() ?? new DateTimeOffset();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetBuilderExpirationDate(this ILicenseBuilder builder)
        {
            // Reads the value already set on the builder, so it can be checked before the license
            // is generated.
            return builder.GetBuilderAttribute(ClaimExpirationDate)?.To<DateTimeOffset>() ?? new DateTimeOffset();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            var licenseType = license.GetAttribute(ClaimLicenseType)?.To<string>();
            // A blank or missing value counts as Release, and a known enum name is parsed; any
            // other text throws. Enum.TryParse also accepts numeric strings, even ones that match
            // no named member.
            return string.IsNullOrWhiteSpace(licenseType)
                ? EyeLicenseType.Release
                : Enum.TryParse(licenseType, out EyeLicenseType eyeLicenseType)
                    ? eyeLicenseType
                    : throw new ArgumentOutOfRangeException(nameof(licenseType),
                        $"Unknown license type: {licenseType}");
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetBuilderLicenseType(this ILicenseBuilder builder)
        {
            // Applies the same parsing rules as GetLicenseType, so a builder and the license built
            // from it report the same type.
            var licenseType = builder.GetBuilderAttribute(ClaimLicenseType)?.To<string>();
            return string.IsNullOrWhiteSpace(licenseType)
                ? EyeLicenseType.Release
                : Enum.TryParse(licenseType, out EyeLicenseType eyeLicenseType)
                    ? eyeLicenseType
                    : throw new ArgumentOutOfRangeException(nameof(licenseType),
                        $"Unknown license type: {licenseType}");
        }
        
        /// <summary>
        /// Maps display labels to links, leaving out blank ones; the product link is keyed by
        /// product name, or "LorraLia" when there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this License license)
        {
            var links = new Dictionary<string, string>();
            var supportLink = license.GetAttribute(ClaimSupportUrl);
            if (!string.IsNullOrWhiteSpace(supportLink))
            {
                links["Support"] = supportLink;
            }
            
            var productLink = license.GetAttribute(ClaimProductUrl);
            if (!string.IsNullOrWhiteSpace(productLink))
            {
                // Only a null product name falls back to "LorraLia"; if the product name is
                // "Support", this entry replaces the support link.
                links[license.GetProductName() ?? "LorraLia"] = productLink;
            }

            return links;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            // Unlike the date getters, a missing quantity throws instead of returning a default.
            return license.GetAttribute(ClaimQuantity)?.To<int>() ?? throw new ApplicationException($"License Missing {nameof(ClaimQuantity)} claim: {license}");
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license)
        {
            return license.GetAttribute(ClaimMaxUsers)?.To<int>() ?? throw new ApplicationException($"License Missing {nameof(ClaimMaxUsers)} claim: {license}");
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            // Stored as the enum name, which GetLicenseType parses back.
            return builder.BuildClaim(ClaimLicenseType, licenseType.ToString());
        }
        
        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.BuildClaim(ClaimProductVersion, version.ToString());
        }

        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int quantity)
        {
            return builder.BuildClaim(ClaimQuantity, quantity.ToString());
        }

        public static ILicenseBuilder WithMaxUsers(this ILicenseBuilder builder, int maxUsers)
        {
            return builder.BuildClaim(ClaimMaxUsers, maxUsers.ToString());
        }

        public static ILicenseBuilder WithMaxActivations(this ILicenseBuilder builder, int maxActivations)
        {
            return builder.BuildClaim(ClaimMaxActivations, maxActivations.ToString());
        }
        
        public static ILicenseBuilder WithVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.BuildClaim(ClaimVersion, version.ToString());
        }

        public static ILicenseBuilder WithExpirationDate(this ILicenseBuilder builder, DateTimeOffset expirationDate)
        {
            // The round-trip "O" format keeps the offset and full precision, so the date getters
            // can parse back the exact same instant.
            return builder.BuildClaim(ClaimExpirationDate, expirationDate.ToString("O"));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this License license)
        {
            return license.GetAttribute(ClaimLicenseeName);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetBuilderLicenseeName(this ILicenseBuilder license)
        {
            return license.GetBuilderAttribute(ClaimLicenseeName);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder WithLicenseeName(this ILicenseBuilder builder, string userName)
        {
            return builder.BuildClaim(ClaimLicenseeName, userName);
        }

        public static string GetAttribute(this License license, string name)
        {
            // Returns null when the license has no additional attributes at all.
            return license.AdditionalAttributes?.Get(name);
        }

        public static string GetBuilderAttribute(this ILicenseBuilder builder, string name)
        {
            // The builder exposes its attributes only through a callback, so the value is captured
            // into this local; if the callback is never invoked, null is returned.
            string result = null;
            builder.WithAdditionalAttributes(x => result = x.Get(name));
            return result;
        }
    }
    
    public static class HashExtensions
    {
        public static string ToHexString(byte[] binaryValue)
        {
            // Despite the name, this returns the MD5 digest of the input, not its hex form: 16
            // bytes become 32 lowercase hex characters once BitConverter's dashes are removed.
            using var md5 = System.Security.Cryptography.MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(binaryValue)).Replace("-", "").ToLowerInvariant();
        }

        public static string HashString(string value)
        {
            // UTF-8 encoding makes the same string give the same hash on every platform; a null
            // value throws from GetBytes.
            var byteValue = System.Text.Encoding.UTF8.GetBytes(value);
            return ToHexString(byteValue);
        }
    }
}
