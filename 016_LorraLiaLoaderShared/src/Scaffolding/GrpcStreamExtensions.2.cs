using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Extension helpers that adapt gRPC reply streams to observables and read or write the token,
    /// version and culture headers by their shared key names.
    /// </summary>
    public static class GrpcStreamExtensions
    {
        /// <summary>
        /// The subject is hot: items read before anyone subscribes are lost, since Subject keeps no
        /// buffer. Reading starts as soon as this is called.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
        {
            var subject = new Subject<T>();
            // StartNew with an async lambda returns a Task<Task>, so t finishes at the first
            // await, not when the stream ends. A fault thrown by MoveNext stays inside the inner
            // task and never reaches the subject, so subscribers see neither OnError nor
            // OnCompleted.
            Task t = Task.Factory.StartNew(async () =>
            {
                while (await reader.MoveNext())
                {
                    subject.OnNext(reader.Current);
                }
                // Sent only after MoveNext returns false; an empty stream completes at once with
                // no items.
                subject.OnCompleted();
            }, TaskCreationOptions.LongRunning);
            return subject;
        }
        
        public static string GetStringHeader(this Metadata metadata)
        {
            return metadata.GetValue(LicenseExtensions.ConfigKeyOne);
        }
        
        public static Version GetVersionHeader(this Metadata metadata)
        {
            // Version.Parse throws if the header is missing (a null value) or does not parse, for
            // example "1.2" parses but "v1" throws.
            return Version.Parse(metadata.GetValue(LicenseExtensions.ConfigKeyTwo));
        }
        
        public static void SetStringHeader(this Metadata metadata, string value)
        {
            // Metadata.Add appends and does not replace, so calling this twice leaves two token
            // entries on the call.
            metadata.Add(LicenseExtensions.ConfigKeyOne, value);
        }
        
        public static void SetVersionHeader(this Metadata metadata, Version value)
        {
            metadata.Add(LicenseExtensions.ConfigKeyTwo, value.ToString());
        }
        
        public static void SetCultureHeader(this Metadata metadata, CultureInfo value)
        {
            metadata.Add(LicenseExtensions.ConfigKeyThree, value.Name);
        }
        
        public static CultureInfo GetCultureHeader(this Metadata metadata)
        {
            // GetCultureInfo throws CultureNotFoundException for an unknown name and
            // ArgumentNullException when the header is absent.
            return CultureInfo.GetCultureInfo(metadata.GetValue(LicenseExtensions.ConfigKeyThree));
        }
    }
    
    public partial class ObservableStream<T> : IObservable<T>
    {
        /// <summary>
        /// Each subscription opens its own reader through OpenReader, so two subscribers get two
        /// independent reads rather than a shared one.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var disposables = new CompositeDisposable();
            var cancellation = new CancellationTokenSource();
            
            var readerTask = Task.Factory.StartNew(async () =>
            {
                try
                {
                    var reader = (OpenReader(observer));
                    
                    // Cancellation is only checked between items; a MoveNext that is already
                    // waiting is not interrupted by it.
                    while (true  && !cancellation.IsCancellationRequested)
                    {
                        var hasNext = await reader.MoveNext();
                        if (hasNext == false)
                            break;
                        observer.OnNext(reader.Current);
                    }
                    // Also reached when the loop stops on cancellation, so a disposed subscription
                    // still sees OnCompleted.
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    // Any failure, including one from OpenReader itself, ends the sequence with
                    // OnError instead of escaping the task.
                    observer.OnError(ex);
                }
            }, TaskCreationOptions.LongRunning);
            
            // CompositeDisposable disposes in the order added: cancel first, then wait, so the
            // wait can end once the current read returns.
            disposables.Add(Disposable.Create(() => cancellation.Cancel()));
            // readerTask is the outer Task of an async lambda and finishes at the first await, so
            // this wait returns before the read loop has ended.
            disposables.Add(Disposable.Create(() => Task.WaitAny(readerTask)));

            
            return disposables;
        }
    }
    
    public partial class StreamSubscription<T> : IDisposable
    {
    }
    
    /// <summary>
    /// Header key names and the attribute names that license extras are stored and read under. A
    /// reader and its writer must use the same string.
    /// </summary>
    public static class LicenseExtensions
    {
        public static readonly string ConfigKeyOne = "Token";
        
        public static readonly string ConfigKeyTwo = "Version";
        
        public static readonly string ConfigKeyThree = "CultureName";
        
        public static readonly string ConfigKeyFour = "MachineName";
        
        public static readonly string ConfigKeyFive = "UserName";
        
        public static readonly string ConfigKeySix = "UserIp";
        
        public static readonly string ConfigKeySeven = "EnvironmentInfo";
        
        public static Standard.Licensing.Validation.IValidationChain ValidateWithProductCode(this Standard.Licensing.Validation.IStartValidationChain chain, Standard.Licensing.License target, string hardwareId)
        {
            // The lambda ignores its own license argument and always checks target against the
            // given hardwareId.
            return chain.AssertThat(license => target.edrzituiow(hardwareId), new Standard.Licensing.Validation.LicenseGeneralValidationFailure { Message = $"License has invalid HardwareId"});
        }
        
        public static Standard.Licensing.Validation.IValidationChain ValidateLicense(this Standard.Licensing.Validation.IStartValidationChain chain, Standard.Licensing.License target)
        {
            // Checks target against a value taken from the license being validated, so it matches
            // only when both agree under edrzituiow.
            return chain.AssertThat(license => target.edrzituiow(license.gowyshturn()), new Standard.Licensing.Validation.LicenseGeneralValidationFailure { Message = $"License has invalid HardwareId"});
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseKey(this Standard.Licensing.License license)
        {
            // The license key is kept in the customer's email field; WithAttribute writes it there
            // through LicensedTo.
            return license.Customer.Email;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string GetLicenseeName(this Standard.Licensing.License license)
        {
            return license.Customer.Name;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this Standard.Licensing.License license)
        {
            return license.Expiration;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetIssuedDate(this Standard.Licensing.License license)
        {
            return default(DateTimeOffset);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static LorraLia.Loader.Shared.Api.EyeLicenseType GetLicenseType(this Standard.Licensing.License license)
        {
            var value = license.AdditionalAttributes.Get("LicenseType");
            // Enum.Parse is case sensitive here and throws if the attribute is missing or names no
            // member of EyeLicenseType.
            var result = Enum.Parse(typeof(LorraLia.Loader.Shared.Api.EyeLicenseType), value);
            return (LorraLia.Loader.Shared.Api.EyeLicenseType)result;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetAdditionalAttributes(this Standard.Licensing.License license)
        {
            // Copies into a new dictionary so that callers cannot change the license's own
            // attribute set through the result.
            return new Dictionary<string, string>(license.AdditionalAttributes.GetAll());
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetUserCount(this Standard.Licensing.License license)
        {
            var value = license.AdditionalAttributes.Get("SeatsCount");
            // int.Parse throws when the attribute is absent (null) or not numeric; there is no
            // default count.
            var result = int.Parse(value);
            return result;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetMachineCount(this Standard.Licensing.License license)
        {
            // Reads the key that WithMaxUsers writes, not the one WithQuantity writes.
            var value = license.AdditionalAttributes.Get("LockedAppInstanceCount");
            var result = int.Parse(value);
            return result;
        }
        
        /// <summary>
        /// Unlike the typed getters, a missing key gives null here instead of an exception.
        /// </summary>
        public static string GetCustomAttribute(this Standard.Licensing.License license, string key)
        {
            if (license.AdditionalAttributes.Contains(key))
            {
                return license.AdditionalAttributes.Get(key);
            }
            
            return null;
        }
        
        public static Standard.Licensing.ILicenseBuilder WithLicenseType(this Standard.Licensing.ILicenseBuilder builder, LorraLia.Loader.Shared.Api.EyeLicenseType value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>()
                            {
                                {"LicenseType", value.ToString()}
                            });
        }
        
        public static Standard.Licensing.ILicenseBuilder WithProductVersion(this Standard.Licensing.ILicenseBuilder builder, Version value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>()
                            {
                                {"LoaderVersion", value.ToString()}
                            });
        }
        
        public static Standard.Licensing.ILicenseBuilder WithQuantity(this Standard.Licensing.ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>()
                            {
                                {"SeatsCount", value.ToString()}
                            });
        }
        
        public static Standard.Licensing.ILicenseBuilder WithTrialDays(this Standard.Licensing.ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>()
                            {
                                {"DaysValidFor", value.ToString()}
                            });
        }
        
        public static Standard.Licensing.ILicenseBuilder WithMaxUsers(this Standard.Licensing.ILicenseBuilder builder, int value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>()
                            {
                                {"LockedAppInstanceCount", value.ToString()}
                            });
        }
        
        public static Standard.Licensing.ILicenseBuilder WithMinimumVersion(this Standard.Licensing.ILicenseBuilder builder, Version value)
        {
            // Stored under "MaxVersion" although the value passed in is the minimum version; any
            // reader must use this same key.
            return builder.WithAdditionalAttributes(new Dictionary<string, string>()
                            {
                                {"MaxVersion", value.ToString()}
                            });
        }
        
        public static Standard.Licensing.ILicenseBuilder WithAttribute(this Standard.Licensing.ILicenseBuilder builder, string email, string name)
        {
            // Argument order is swapped for LicensedTo, which takes name first; the email becomes
            // the key that GetLicenseKey returns.
            return builder.LicensedTo(name, email);
        }
        
        public static Standard.Licensing.ILicenseBuilder WithProperty(this Standard.Licensing.ILicenseBuilder builder, string key, string value)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>()
                            {
                                {key, value}
                            });
        }
        
        public static Standard.Licensing.ILicenseBuilder WithExpiration(this Standard.Licensing.ILicenseBuilder builder, DateTimeOffset value)
        {
            // Only the UTC instant is kept; the offset is dropped, so +02:00 10:00 is stored as
            // 08:00 UTC.
            return builder.ExpiresAt(value.UtcDateTime);
        }
    }
    
    /// <summary>
    /// Hex and text helpers for turning byte arrays and dash-separated strings into a compact
    /// lowercase form.
    /// </summary>
    public static class StringEncodingExtensions
    {
        public static string EncodeBytes(byte[] bytes)
        {
            // Two hex digits per byte are written, so three per byte over-allocates; a buffer of 4
            // bytes gives an 8-character string.
            var builder = new StringBuilder(bytes.Length * 3);
            foreach (var bte in bytes)
            {
                var hex = Convert.ToString(bte, 16);

                // Pads single-digit values, so 0x0A becomes "0a" rather than "a" and every byte
                // takes exactly two characters.
                builder.Append(hex.Length == 1 ? "0" + hex : hex);
            }
            return builder.ToString();
        }
        
        public static string EncodeText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            // Reverses the order of the dash-separated groups, not the characters inside them:
            // "AB-CD-EF" becomes "efcdab". Null and empty input come back unchanged.
            return string.Join("", text.Split('-').Reverse()).ToLower();
        }
    }
}
