/*
 * Adds gRPC helpers. One turns a server stream reader into an observable by starting an
 * RxAsyncStreamReader over it. The rest read and write the loader version and culture in call
 * metadata. The string and version accessors share one header, so a version round-trips through
 * its text form.
 */
using System;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class GrpcExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            var observable = new RxAsyncStreamReader<T>();
            observable.Start(streamReader);
            return observable;
        }

        public static string? GetMetadataString(this Metadata metadata)
        {
            var entry = metadata.Get(LorraLiaLoaderVersionHeader);
            return entry?.Value;
        }

        public static Version? GetMetadataVersion(this Metadata metadata)
        {
            var value = metadata.GetMetadataString();
            if (value == null)
            {
                return null;
            }

            // Unparsable text such as "1.x" yields null instead of throwing, so malformed and
            // missing headers look alike to callers.
            return Version.TryParse(value, out var parsedVersion) ? parsedVersion : null;
        }

        public static void SetMetadataString(this Metadata metadata, string value)
        {
            metadata.Add(LorraLiaLoaderVersionHeader, value);
        }

        public static void SetMetadataVersion(this Metadata metadata, Version version)
        {
            metadata.SetMetadataString(version.ToString());
        }
        
        public static void SetMetadataCulture(this Metadata metadata, System.Globalization.CultureInfo version)
        {
            // CultureInfo.ToString gives the culture name, such as "en-US", which
            // GetMetadataCulture passes back to the CultureInfo constructor.
            metadata.Add(LorraLiaLoaderCultureHeader, version.ToString());
        }

        public static System.Globalization.CultureInfo? GetMetadataCulture(this Metadata metadata)
        {
            // The loader culture header wins; a plain "culture" entry is read only when it is
            // absent.
            var value = metadata.GetValueOrNull(LorraLiaLoaderCultureHeader) ?? metadata.GetValueOrNull("culture");
            if (value == null)
            {
                return null;
            }

            try
            {
                return new System.Globalization.CultureInfo(value);
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
