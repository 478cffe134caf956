/*
 * Reads and writes version and culture values in gRPC call metadata. SetMetadata URL-encodes each
 * value on the way in and GetMetadata decodes it on the way out, so a setter and its getter must
 * both go through this pair. The getters turn a missing or empty entry into a default (Version
 * 0.0, invariant culture) instead of failing.
 */
using System;
using System.Globalization;
using System.Net;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        public static IObservable<TValue> ToObservable<TValue>(this IAsyncStreamReader<TValue> reader)
        {
            return new StreamObservable<TValue>()
            {
            };
        }

        private static string GetMetadata(this Metadata metadata, string name)
        {
            var value = metadata.Get(name);
            return value == null ? null : WebUtility.UrlDecode(value.Value);
        }

        public static Version GetVersion(this Metadata metadata)
        {
            var version = metadata.GetMetadata(EyeMetadataKeys.Version);
            if (string.IsNullOrEmpty(version))
            {
                return new Version();
            }
            // Version.TryParse needs at least a major and a minor part: "1.2.3" parses, while "1"
            // or "abc" reaches the throw below.
            if (Version.TryParse(version, out var parsed))
            {
                return parsed;
            }
            throw new ArgumentException($"Version should be in Version format, but {version} was received");
        }

        private static void SetMetadata(this Metadata metadata, string name, string value)
        {
            var encodeValue = WebUtility.UrlEncode(value);
            metadata.Add(name, encodeValue);
        }

        public static void SetVersion(this Metadata metadata, Version value)
        {
            metadata.SetMetadata(EyeMetadataKeys.Version, $"{value}");
        }
        
        public static void SetCulture(this Metadata metadata, CultureInfo value)
        {
            // The invariant culture's Name is empty, so it is written as an empty value, and
            // GetCulture maps that back to CultureInfo.InvariantCulture.
            metadata.SetMetadata(EyeMetadataKeys.Culture, value.Name);
        }

        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var cultureName = metadata.GetMetadata(EyeMetadataKeys.Culture);
            if (string.IsNullOrEmpty(cultureName))
            {
                return CultureInfo.InvariantCulture;
            }
            return new CultureInfo(cultureName);
        }
    }
}
