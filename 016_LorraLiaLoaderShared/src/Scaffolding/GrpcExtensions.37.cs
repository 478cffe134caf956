using System;
using System.Globalization;
using System.Net;
using Google.Protobuf.Reflection;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Extension helpers for reading and writing the sign-in token, client version and culture in
    /// gRPC call metadata, so client and server use the same header names.
    /// </summary>
    public static class GrpcExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            return new AsyncStreamObservable<T>(streamReader);
        }

        /// <summary>
        /// Returns null when the header is absent, because Metadata.GetValue returns null for a
        /// missing key.
        /// </summary>
        public static string GetAuthorization(this Metadata metadata)
        {
            return metadata.GetValue("Authorization");
        }
        
        /// <summary>
        /// A missing or empty header gives null. A malformed value makes Version.Parse throw rather
        /// than return null.
        /// </summary>
        public static Version GetClientVersion(this Metadata metadata)
        {
            var raw = metadata.GetValue("ClientVersion");
            return string.IsNullOrEmpty(raw) ? null : Version.Parse(raw);
        }
        
        public static void AddAuthorization(this Metadata metadata, string authorization)
        {
            metadata.Add("Authorization", authorization);
        }
        
        /// <summary>
        /// Written with Version.ToString, which is the form GetClientVersion parses back.
        /// </summary>
        public static void AddClientVersion(this Metadata metadata, Version version)
        {
            metadata.Add("ClientVersion", version.ToString());
        }
        
        /// <summary>
        /// Only the culture name travels, so GetClientCulture rebuilds a fresh CultureInfo from it.
        /// </summary>
        public static void AddClientCulture(this Metadata metadata, CultureInfo culture)
        {
            metadata.Add("ClientCulture", culture.Name);
        }
        
        /// <summary>
        /// A missing or empty header gives null. An unknown culture name makes the CultureInfo
        /// constructor throw.
        /// </summary>
        public static CultureInfo GetClientCulture(this Metadata metadata)
        {
            var rawCulture = metadata.GetValue("ClientCulture");
            return string.IsNullOrEmpty(rawCulture) ? null : new CultureInfo(rawCulture);
        }
    }
}
