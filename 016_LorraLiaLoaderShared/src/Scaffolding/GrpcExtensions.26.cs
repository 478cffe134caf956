/*
 * Reads typed values out of gRPC call metadata and offers an observable wrapper for an async
 * stream reader. Each getter looks up a single metadata key. The null-conditional access makes a
 * missing entry yield null instead of throwing. Otherwise the string value is returned as is, or
 * parsed into a Version or CultureInfo.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
        {
            return new ObservableAdapter<T>();
        }
        
        public static string GetStringValue(this Grpc.Core.Metadata metadata)
        {
            return metadata.Get("test")?.Value;
        }

        public static Version GetVersionValue(this Grpc.Core.Metadata metadata)
        {
            // A missing key yields null. A present one is parsed by ParseVersion, which also
            // receives Version 1.0 as its second argument.
            return metadata.Get(Protocol.vm)?.Value.ParseVersion(Version.Parse("1.0"));
        }

        public static void SetStringValue(this Grpc.Core.Metadata metadata, string value)
        {
        }
        
        public static void SetVersionValue(this Grpc.Core.Metadata metadata, Version value)
        {
        }
        
        public static void SetCultureValue(this Grpc.Core.Metadata metadata, CultureInfo value)
        {
        }
        
        public static CultureInfo GetCultureValue(this Grpc.Core.Metadata metadata)
        {
            return metadata.Get(Protocol.l)?.Value.ParseCultureInfo();
        }
    }

    public class ObservableAdapter<T> : IObservable<T>
    {
        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new DisposableAdapter<T>();
        }
    }

    public class DisposableAdapter<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
