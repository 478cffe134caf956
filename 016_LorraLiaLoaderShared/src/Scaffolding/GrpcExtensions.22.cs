using System;
using System.Collections.Immutable;
using System.Globalization;
using Grpc.Core;

#pragma warning disable 8618

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Reads and writes the version and culture headers that the loader and licensing server
    /// exchange on gRPC calls.
    /// </summary>
    public static class GrpcExtensions
    {
        private const string ServerVersion = "server-version";
        private const string ServerCulture = "server-culture";

        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            return new ObservableSource<T>(streamReader);
        }
        
        public static string GetMetadataText(this Metadata source)
        {
            // GetValue on Metadata returns null when the header is absent, so callers must handle
            // a null result.
            return source.GetValue(ServerVersion);
        }
        
        public static Version GetMetadataVersion(this Metadata source)
        {
            // A missing or unparsable header yields null instead of throwing.
            return Version.TryParse(source.GetValue(ServerVersion), out var result) ? result : default;
        }
        
        public static void SetMetadataText(this Metadata source, string version)
        {
            // Add appends rather than replaces, so setting twice leaves two entries under the same
            // key.
            source.Add(ServerVersion, version);
        }
        
        public static void SetMetadataVersion(this Metadata source, Version version)
        {
            source.Add(ServerVersion, version.ToString());
        }
        
        public static void SetMetadataCulture(this Metadata source, CultureInfo cultureInfo)
        {
            source.Add(ServerCulture, cultureInfo.ToString());
        }
        
        public static CultureInfo GetMetadataCulture(this Metadata source)
        {
            var cultureName = source.GetValue(ServerCulture);
            if (cultureName == null)
            {
                // A missing header is reported as null, the same as an unknown culture name.
                return default;
            }

            try
            {
                return CultureInfo.GetCultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                // Unknown culture names are swallowed so a bad header cannot fail the call.
                return default;
            }
        }
    }

    public partial class ObservableSource<T> : IObservable<T>
    {
        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new DisposableHandle<T>(observer);
        }
    }

    public partial class DisposableHandle<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
