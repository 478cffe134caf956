/*
 * Provides gRPC helpers that expose a stream reader as an observable and that store and read user
 * name, client version and culture in call metadata. Each Set method adds an entry under a fixed
 * key that the matching Get method reads.
 */
using System;
using System.Globalization;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class GrpcStreamExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> stream)
        {
            return new StreamObservable<T>(stream);
        }

        public static string GetStringValue(this Metadata metadata)
        {
            return metadata.GetValue(UserNameKey);
        }

        public static Version GetVersionValue(this Metadata metadata)
        {
            // Version.Parse throws when the entry is missing or malformed.
            return Version.Parse(metadata.GetValue(ClientVersionKey));
        }

        public static void SetStringValue(this Metadata metadata, string value)
        {
            metadata.Add(UserNameKey, value);
        }

        public static void SetVersionValue(this Metadata metadata, Version value)
        {
            // ToString(4) writes all four parts, for example 1.2.3.4. It throws when the version
            // defines fewer parts, such as new Version(1, 2).
            metadata.Add(ClientVersionKey, value.ToString(4));
        }
        
        public static void SetCultureValue(this Metadata metadata, CultureInfo value)
        {
            // The invariant culture writes as an empty name, which GetCultureValue maps back to
            // the invariant culture.
            metadata.Add(ClientCultureKey, value.ToString());
        }
        
        public static CultureInfo GetCultureValue(this Metadata metadata)
        {
            var value = metadata.GetValue(ClientCultureKey);
            if (string.IsNullOrEmpty(value))
            {
                return CultureInfo.InvariantCulture;
            }
            try
            {
                // An unknown culture name throws, and the catch turns that into the invariant
                // culture.
                return CultureInfo.GetCultureInfo(value);
            }
            catch(Exception e)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
