using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using LorraLia.Loader.Shared.Api;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Extensions that read and write the call metadata keys "hwid", "client-version" and
    /// "culture", and turn a gRPC stream into an observable.
    /// </summary>
    public static class GrpcExtensions
    {
        /// <summary>
        /// Each MoveNext runs only after the previous one finishes, because Repeat resubscribes to
        /// FromAsync. The sequence completes when MoveNext returns false.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
        {
            return Observable.FromAsync(async () => await reader.MoveNext())
                .Repeat()
                .TakeWhile(x => x)
                .Select(x => reader.Current);
        }
        
        public static string GetStringValue(this Metadata metadata) => metadata.Get("hwid")?.Value;
        
        /// <summary>
        /// A missing header becomes 1.0.0.0. A header that is present but malformed still throws
        /// from Version.Parse.
        /// </summary>
        public static Version GetVersion(this Metadata metadata) => Version.Parse(metadata.Get("client-version")?.Value ?? "1.0.0.0");

        public static void SetStringValue(this Metadata metadata, string hwid)
        {
            metadata.Add("hwid", hwid);
        }
        
        public static void SetVersion(this Metadata metadata, Version clientVersion)
        {
            metadata.Add("client-version", clientVersion.ToString());
        }
        
        public static void SetCulture(this Metadata metadata, CultureInfo culture)
        {
            // The culture travels as the four bytes of its LCID in Base64, in machine byte order.
            // GetCulture reads it back with the same layout.
            metadata.Add("culture", Convert.ToBase64String(BitConverter.GetBytes(culture.CompareInfo.LCID)));
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            // Any absent, empty, non-Base64 or wrongly sized value falls back to the invariant
            // culture instead of failing the call.
            var value = metadata.FirstOrDefault(x => string.Equals(x.Key, "culture"))?.Value;
            var culture = new byte[sizeof(int)];
            if (string.IsNullOrEmpty(value) || !Convert.TryFromBase64String(value, culture, out var length) || length != sizeof(int))
            {
                return CultureInfo.InvariantCulture;
            }
            
            return new CultureInfo(BitConverter.ToInt32(culture, 0));
        }
    }
}
