/*
 * Adapts a gRPC response stream into an IObservable, and reads or writes request metadata: an API
 * key string, a client version and a culture. Version and culture go through key objects on
 * EyeGrpcMetadata, so each getter reads back what its matching setter stored.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using Grpc.Core;

using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> source)
        {
            var result = new ObservableStream<T>();
            // Reading starts at once on a thread-pool task that is neither returned nor awaited.
            // Messages are pushed in arrival order, and Complete runs only after MoveNext returns
            // false.
            var reader = Task.Run(async () =>
            {
                while (await source.MoveNext())
                    result.PushMessage(source.Current);
                result.Complete();
            });

            return result;
        }

        public static string GetString(this Metadata metadata)
        {
            return metadata.GetValue(EyeGrpcMetadata.ApiKeyKey);
        }
        
        public static Version GetVersion(this Metadata metadata)
        {
            return EyeGrpcMetadata.EyeDotnetClientVersionKey.ExtractFrom(metadata);
        }

        public static void SetString(this Metadata metadata, string value)
        {
            // Metadata.Add appends, so calling this twice leaves two API key entries.
            metadata.Add(EyeGrpcMetadata.ApiKeyKey, value);
        }
        
        public static void SetVersion(this Metadata metadata, Version value)
        {
            EyeGrpcMetadata.EyeDotnetClientVersionKey.Set(metadata, value);
        }
        
        public static void SetCulture(this Metadata metadata, CultureInfo value)
        {
            EyeGrpcMetadata.DotnetCultureInfoMetadataKey.Set(metadata, value);
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            return EyeGrpcMetadata.DotnetCultureInfoMetadataKey.ExtractFrom(metadata);
        }
    }
}
