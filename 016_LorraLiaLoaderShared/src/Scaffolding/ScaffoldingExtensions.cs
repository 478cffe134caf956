/*
 * Shared helpers that turn a gRPC response stream into an observable and store machine name,
 * client version and culture in gRPC call metadata as percent-escaped text. They also read and
 * write license fields through Standard.Licensing, hex-encode bytes and hash text with SHA-256.
 * The metadata setters and getters pair by key, so a value written with SetVersion is read back by
 * GetVersion. The With… license builders store values under the ConfigKey attribute names that the
 * Get… readers look up, and ValidateLicense checks a loaded license against a reference license.
 */
using System;
using System.Linq;
using Grpc.Core;
using System.Threading.Tasks;
using System.Globalization;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using Standard.Licensing;
using Standard.Licensing.Validation;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        /// <summary>
        /// Returns a Subject at once and fills it from a background loop. Each item pulled with
        /// MoveNext is pushed to subscribers, and normal end or any exception from the stream
        /// finishes the subject. A Subject does not replay, so items that arrive before someone
        /// subscribes are lost to that subscriber.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> response)
        {
            var subject = new Subject<T>();

            // StartNew with an async lambda returns a task wrapping the inner task, and nothing
            // awaits it. Stream failures reach callers only through OnError.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    while (await response.MoveNext())
                    {
                        subject.OnNext(response.Current);
                    }

                    subject.OnCompleted();
                }
                catch (Exception ex)
                {
                    subject.OnError(ex);
                }
            });

            return subject;
        }

        public static string GetString(this Metadata metadata)
        {
            // Reads the entry that SetString writes and reverses its percent-escaping.
            var machineName = Uri.UnescapeDataString(metadata.GetValue("machineName"));
            return machineName;
        }
        
        public static Version GetVersion(this Metadata metadata)
        {
            var machineName = Uri.UnescapeDataString(metadata.GetValue("clientVersion"));
            // new Version accepts two to four dot-separated numbers such as "1.2.3" and throws on
            // other text, so a malformed clientVersion entry surfaces as an exception here.
            return new Version(machineName);
        }
        
        public static void SetString(this Metadata metadata, string machineName)
        {
            // ASCII gRPC metadata values must be printable ASCII, so the name is percent-escaped,
            // e.g. "My PC" is stored as "My%20PC". Add appends, so calling this twice leaves two
            // entries under the key.
            metadata.Add("machineName", Uri.EscapeDataString(machineName));
        }
        
        public static void SetVersion(this Metadata metadata, Version version)
        {
            metadata.Add("clientVersion", Uri.EscapeDataString(version.ToString()));
        }

        public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            // Stores the culture name, such as "de-DE"; GetCulture turns it back into a cached
            // read-only CultureInfo.
            metadata.Add("currentCulture", Uri.EscapeDataString(cultureInfo.Name));
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var cultureInfo = CultureInfo.GetCultureInfo(Uri.UnescapeDataString(metadata.GetValue("currentCulture")));
            return cultureInfo;
        }
    }
    
    public partial class AsyncStreamObservable<T> : IObservable<T>
    {
    }

    public partial class ResourceDisposer<T> : IDisposable
    {
    }

    public static partial class LicenseExtensions
    {
        /// <summary>
        /// Attribute names the builders and readers below share. One holds the license type, Two
        /// the product version, Three the device limit, Four the user limit, Five the minimum
        /// version, and Six the issue date read by GetIssueDate.
        /// </summary>
        public static readonly string ConfigKeyOne;
        public static readonly string ConfigKeyTwo;
        public static readonly string ConfigKeyThree;
        public static readonly string ConfigKeyFour;
        public static readonly string ConfigKeyFive;
        public static readonly string ConfigKeySix;
        public static readonly string ConfigKeySeven;

        /// <summary>
        /// Runs all the ValidateLicense comparisons, then adds Standard.Licensing's signature check
        /// against the given public key.
        /// </summary>
        public static IValidationChain ValidateLicenseWithKey(this IStartValidationChain builder, License originalLicense, string publicKey)
        {
            return builder
                   .ValidateLicense(originalLicense)
                   .And()
                   .Signature(publicKey);
        }

        /// <summary>
        /// Compares the license being validated, l, with originalLicense. It requires the same
        /// license type and at least as many max users, as much quantity and an expiration no
        /// earlier. Every additional attribute of l must also hold a case-insensitively equal value
        /// in the original, and l's signature must be non-null and equal to the original's ignoring
        /// case. Example: an original allowing 5 users accepts a license with 10 and rejects one
        /// with 3. If the original has no additional attributes, any attribute on l fails, since
        /// the lookup yields null.
        /// </summary>
        public static IValidationChain ValidateLicense(this IStartValidationChain builder, License originalLicense)
        {
            return builder
                   .AssertThat(l => l.GetLicenseType() == originalLicense.GetLicenseType(), new GeneralValidationFailure { Message = $"The license type wasn't allowed (we expected {originalLicense.GetLicenseType()})." })
                   .And()
                   .AssertThat(l => l.GetMaxUsers() >= originalLicense.GetMaxUsers(), new GeneralValidationFailure { Message = $"License is not valid for {originalLicense.GetMaxUsers()} users." })
                   .And()
                   .AssertThat(l => l.Quantity >= originalLicense.Quantity, new GeneralValidationFailure { Message = $"The license quantity was less than expected ({originalLicense.Quantity})." })
                   .And()
                   .AssertThat(l => l.Expiration >= originalLicense.Expiration, new LicenseExpiredValidationFailure())
                   .And()
                   .AssertThat(l => (l.AdditionalAttributes?.GetAll() ?? new Dictionary<string, string>()).All(attribute => StringComparer.OrdinalIgnoreCase.Equals(originalLicense.AdditionalAttributes?.Get(attribute.Key), attribute.Value)), new GeneralValidationFailure { Message = "Additional license attribute is not valid" })
                   .And()
                   .AssertThat(l => l.Signature != null && StringComparer.OrdinalIgnoreCase.Equals(l.Signature, originalLicense.Signature), new GeneralValidationFailure { Message = "License file signature is invalid." });
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetName(this License license)
        {
            return license.Customer?.Name;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetEmail(this License license)
        {
            return license.Customer?.Email;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpiration(this License license)
        {
            return license.Expiration;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssueDate(this License license)
        {
            // Missing or unparsable text falls back to default(DateTimeOffset), which is
            // DateTimeOffset.MinValue. The invariant culture makes the text parse the same on any
            // machine.
            return DateTimeOffset.TryParse(license.AdditionalAttributes?.Get(ConfigKeySix), CultureInfo.InvariantCulture, DateTimeStyles.None, out var issueDate) ? issueDate : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License license)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric text; on failure the
            // result is the enum's zero value.
            return Enum.TryParse(license.AdditionalAttributes?.Get(ConfigKeyOne), out EyeLicenseType licenseType) ? licenseType : default;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetProductFeatures(this License license)
        {
            var features = license.ProductFeatures?.GetAll();
            // Returns a fresh copy, empty when the license has no features, so callers cannot
            // change the license through it.
            return features == null ? new Dictionary<string, string>() : new Dictionary<string, string>(features);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License license)
        {
            return license.Quantity;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License license)
        {
            // Reads the value WithUserLimit writes, and both use the invariant culture, so 25
            // round-trips as "25". Missing or non-integer text gives 0, which ValidateLicense then
            // compares as the user count.
            return int.TryParse(license.AdditionalAttributes?.Get(ConfigKeyFour), NumberStyles.Integer, CultureInfo.InvariantCulture, out var maxUsers) ? maxUsers : 0;
        }

        public static string GetFeature(this License license, string name)
        {
            return license.ProductFeatures?.Get(name);
        }
        
        public static ILicenseBuilder WithLicenseType(this ILicenseBuilder builder, EyeLicenseType value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { ConfigKeyOne, value.ToString() } });
        }

        public static ILicenseBuilder WithProductVersion(this ILicenseBuilder builder, Version value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { ConfigKeyTwo, value.ToString() } });
        }
        
        public static ILicenseBuilder WithQuantity(this ILicenseBuilder builder, int value)
        {
            // Maps to Standard.Licensing's maximum utilization, which GetQuantity reads back as
            // Quantity.
            return builder.WithMaximumUtilization(value);
        }
        
        public static ILicenseBuilder WithDeviceLimit(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { ConfigKeyThree, value.ToString(CultureInfo.InvariantCulture) } });
        }
        
        public static ILicenseBuilder WithUserLimit(this ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { ConfigKeyFour, value.ToString(CultureInfo.InvariantCulture) } });
        }
        
        public static ILicenseBuilder WithMinimumVersion(this ILicenseBuilder builder, Version value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { ConfigKeyFive, value.ToString() } });
        }
        
        public static ILicenseBuilder WithFeature(this ILicenseBuilder builder, string name, string value)
        {
            return builder.WithProductFeatures(new Dictionary<string, string> { { name, value } });
        }

        public static ILicenseBuilder WithCustomField(this ILicenseBuilder builder, string name, string value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string> { { name, value } });
        }

        public static ILicenseBuilder WithExpiration(this ILicenseBuilder builder, DateTimeOffset value)
        {
            // Converts to UTC before storing, e.g. 10:00 at +02:00 becomes 08:00 UTC.
            return builder.ExpiresAt(value.UtcDateTime);
        }
    }

    public static class EncodingExtensions
    {
        public static string EncodeBytes(byte[] value)
        {
            // BitConverter yields text like "0A-FF"; dropping the dashes leaves uppercase hex with
            // two characters per byte, e.g. "0AFF".
            return BitConverter.ToString(value).Replace("-", string.Empty);
        }

        public static string EncodeText(string plainText)
        {
            if (plainText == null) throw new ArgumentNullException(nameof(plainText));

            // No byte-order mark is emitted. The second flag makes encoding throw on invalid text,
            // such as a lone surrogate, instead of substituting a replacement character.
            var encoding = new UTF8Encoding(false, true);

            var sha256 = SHA256.Create();
            var result = sha256.ComputeHash(encoding.GetBytes(plainText));
            // A SHA-256 digest is 32 bytes, so the result is always 64 uppercase hex characters.
            return EncodeBytes(result);
        }
    }
}
