/*
 * Extension helpers for gRPC that wrap an async stream reader as an observable and read or write
 * two metadata headers: a version string under the "ServerVersion" key and a culture name under
 * "Culture". Getters fetch the raw header string and hand it to ParseVersion or ParseCulture.
 * Setters turn the value into a string before adding it.
 */
using System;
using Grpc.Core;
using Scaffolding.Extensions;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            return new StreamObservable<T>(streamReader);
        }

        public static string GetMetadataString(this Metadata headers)
        {
            // A missing header gives null here instead of throwing, and that null is what
            // GetMetadataVersion passes to ParseVersion.
            return headers.Get("ServerVersion")?.Value;
        }
        
        public static Version GetMetadataVersion(this Metadata headers)
        {
            return headers.GetMetadataString().ParseVersion();
        }
        
        /// <summary>
        /// Metadata.Add appends rather than replaces, so calling a setter twice leaves two entries
        /// with the same key.
        /// </summary>
        public static void SetMetadataString(this Metadata headers, string value)
        {
            headers.Add("ServerVersion", value);
        }
        
        public static void SetMetadataVersion(this Metadata headers, Version serverVersion)
        {
            headers.SetMetadataString(serverVersion.ToString());
        }
        
        public static void SetMetadataCulture(this Metadata headers, System.Globalization.CultureInfo cultureInfo)
        {
            headers.Add("Culture", cultureInfo.Name);
        }
        
        public static System.Globalization.CultureInfo GetMetadataCulture(this Metadata headers)
        {
            var value = headers.Get("Culture")?.Value;
            return value.ParseCulture();
        }
    }

    public partial class StreamObservable<T> : IObservable<T>
    {
    }

    public partial class StreamSubscription<T> : IDisposable
    {
    }
}
