/*
 * Extension methods that store and read a commit hash, target runtime version and client culture
 * as text entries in gRPC Metadata, each under its own key name. Setters write a string form that
 * the matching getter parses back. Getters turn missing or unparsable values into null for the
 * version and the invariant culture for the culture, instead of throwing.
 */
using System;
using System.Globalization;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class MetadataExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> stream)
        {
            return new ObservableSource<T>();
        }

        public static string GetString(this Metadata metadata)
        {
            // Returns the raw value under CommitHashKeyName with no parsing.
            return metadata.ReadValue(CommitHashKeyName);
        }
        
        public static Version GetVersion(this Metadata metadata)
        {
            var targetRuntimeVersion = metadata.ReadValue(TargetRuntimeVersionKeyName);
            // A missing or malformed value such as "1.x" gives null rather than an exception.
            return Version.TryParse(targetRuntimeVersion, out var result) ? result : null;
        }

        public static void SetString(this Metadata metadata, string commitHash)
        {
            metadata.SetValue(CommitHashKeyName, commitHash);
        }
        
        public static void SetVersion(this Metadata metadata, Version version)
        {
            // A null version throws NullReferenceException here.
            metadata.SetValue(TargetRuntimeVersionKeyName, version.ToString());
        }
        
        public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            // CultureInfo.ToString gives the culture name, for example "en-US", which GetCulture
            // reads back through GetCultureInfo.
            metadata.SetValue(ClientCultureKeyName, cultureInfo.ToString());
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var clientCultureInfo = metadata.ReadValue(ClientCultureKeyName);
            // An absent or empty entry means the client sent no culture, so the invariant culture
            // is used.
            if (string.IsNullOrEmpty(clientCultureInfo))
            {
                return CultureInfo.InvariantCulture;
            }

            try
            {
                return CultureInfo.GetCultureInfo(clientCultureInfo);
            }
            catch (CultureNotFoundException)
            {
                // An unknown name such as "zz-QQ" ends here and also falls back to the invariant
                // culture.
                return CultureInfo.InvariantCulture;
            }
        }
    }

    public partial class ObservableSource<T> : IObservable<T>
    {
    }

    public partial class DisposableHandle<T> : IDisposable
    {
    }
}
