/*
 * Reads and writes two gRPC metadata headers: a client version under "cver" and a culture tag
 * under "cinfo". It also wraps a stream reader as an IObservable. The getters go through
 * GetOptionalStringValue, which returns null when a header is absent, and then fall back to a
 * default rather than throw.
 */
using System;
using System.Globalization;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        private static readonly string HEADER_NAME_CLIENT_VERSION = "cver";
        private static readonly string HEADER_NAME_CULTURE_INFO = "cinfo";

        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> source)
        {
            return new ObservableStream<T>(source);
        }

        public static string GetMetadataString(this Metadata metadata)
        {
            return GetOptionalStringValue(metadata, HEADER_NAME_CLIENT_VERSION);
        }

        public static System.Version GetMetadataVersion(this Metadata metadata)
        {
            var value = metadata.GetMetadataString();
            // A missing header, or text like "1" that TryParse rejects because it needs two to
            // four parts, yields new Version(), which is 0.0.
            return System.Version.TryParse(value, out var version) ? version : new System.Version();
        }

        public static void SetMetadataString(this Metadata metadata, string clientVersion)
        {
            // Metadata.Add appends, so calling this twice leaves two cver entries.
            metadata.Add(HEADER_NAME_CLIENT_VERSION, clientVersion);
        }
        
        public static void SetMetadataVersion(this Metadata metadata, System.Version clientVersion)
        {
            metadata.SetMetadataString(clientVersion.ToString());
        }

        public static void SetMetadataCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            metadata.Add(HEADER_NAME_CULTURE_INFO, cultureInfo.IetfLanguageTag);
        }

        public static CultureInfo GetMetadataCulture(this Metadata metadata)
        {
            var cinfo = GetOptionalStringValue(metadata, HEADER_NAME_CULTURE_INFO);
            try
            {
                // An unknown tag makes GetCultureInfo throw. The catch turns that, like a missing
                // header, into InvariantCulture.
                return cinfo != null ? CultureInfo.GetCultureInfo(cinfo) : CultureInfo.InvariantCulture;
            }
            catch
            {
                return CultureInfo.InvariantCulture;
            }
        }

        private static string GetOptionalStringValue(Metadata metadata, string key)
        {
            var entry = metadata.Get(key);
            return entry?.Value;
        }
    }
}
