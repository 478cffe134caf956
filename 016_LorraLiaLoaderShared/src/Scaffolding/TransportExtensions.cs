/*
 * Helps with gRPC calls. It wraps a server stream reader as an IObservable, and writes or reads
 * version, culture and plain string values in call metadata. Each getter copies the metadata into
 * a dictionary and looks up one key.
 */
using Grpc.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class TransportExtensions
    {
        public static IObservable<TResponse> ToObservable<TResponse>(
            this IAsyncStreamReader<TResponse> reader)
        {
            // Only wraps: the adapter receives the reader and is returned as the observable.
            return new ObservableStreamAdapter<TResponse>(reader);
        }

        public static string GetString(this Metadata header)
        {
            // ToDictionary throws ArgumentException if a key appears twice in the metadata. A
            // missing key gives null.
            return header.ToDictionary(x => x.Key, x => x.Value).GetValueOrDefault("version");
        }

        public static Version GetVersion(this Metadata header)
        {
            var strVersion = header.ToDictionary(x => x.Key, x => x.Value).GetValueOrDefault("localVersion");
            // Version.Parse throws if the value is missing (null) or malformed, whereas GetCulture
            // falls back instead.
            return Version.Parse(strVersion);
        }

        public static void SetString(this Metadata header, string version)
        {
            header.Add("version", version);
        }

        public static void SetVersion(this Metadata header, Version version)
        {
            header.Add("localVersion", version.ToString());
        }
        
        public static void SetCulture(this Metadata header, CultureInfo culture)
        {
            // Stores the culture name, such as "en-US". InvariantCulture has an empty name.
            header.Add("culture", culture.Name);
        }

        public static CultureInfo GetCulture(this Metadata header)
        {
            var value = header.ToDictionary(x => x.Key, x => x.Value).GetValueOrDefault("culture");
            // An absent or empty value, including the empty name written for the invariant
            // culture, gives InvariantCulture.
            if (string.IsNullOrEmpty(value))
            {
                return CultureInfo.InvariantCulture;
            }
            
            try
            {
                return new CultureInfo(value);
            }
            catch (Exception)
            {
                // Names the runtime does not recognise throw from the constructor and also fall
                // back to InvariantCulture.
                return CultureInfo.InvariantCulture;
            }
        }
    }

    public partial class ObservableStreamAdapter<T> : IObservable<T>
    {
    }

    public partial class ResourceHandle<T> : IDisposable
    {
    }
}
