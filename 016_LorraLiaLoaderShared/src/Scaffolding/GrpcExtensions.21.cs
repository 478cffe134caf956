using System;
using System.Diagnostics;
using System.Globalization;
using System.Security;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Extension helpers that read and write a single "version" header in gRPC call metadata,
    /// holding either a version or a culture name.
    /// </summary>
    public static class GrpcExtensions
    {
        private const string MetadataKey = "version";

        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> @this)
        {
            return new StreamObservable<T>(@this);
        }

        /// <summary>
        /// Returns null when the header is absent.
        /// </summary>
        public static string GetStringValue(this Metadata metadata)
        {
            return metadata.GetValue(MetadataKey);
        }
        
        /// <summary>
        /// Returns null when the header is absent; throws if the header text is not a parseable
        /// version.
        /// </summary>
        [DebuggerStepThrough]
        public static Version GetVersion(this Metadata metadata)
        {
            var value = metadata.GetStringValue();
            return value != null ? new Version(value) : null;
        }
        
        /// <summary>
        /// Appends rather than replaces, so calling this twice adds a second "version" entry to the
        /// same metadata.
        /// </summary>
        [DebuggerStepThrough]
        public static void SetStringValue(this Metadata @this, string value)
        {
            // Newlines are stripped before the value is stored in the header.
            static string NormalizeValue(string value)
            {
                // Skips the Replace allocation in the common case of a single-line value.
                if (!value.Contains('\n'))
                {
                    return value;
                }
                return value.Replace("\n", string.Empty);
            }
            
            @this.Add(MetadataKey, NormalizeValue(value));
        }
        
        [DebuggerStepThrough]
        public static void SetVersion(this Metadata metadata, Version value)
        {
            metadata.SetStringValue(value.ToString());
        }
        
        /// <summary>
        /// Uses the same "version" header as SetVersion, so a call can carry a version or a
        /// culture, not both as separate keys.
        /// </summary>
        [DebuggerStepThrough]
        public static void SetCulture(this Metadata metadata, CultureInfo value)
        {
            metadata.SetStringValue(value.ToString());
        }
        
        /// <summary>
        /// Reads the shared "version" header as a culture name; a version-shaped value here would
        /// throw from GetCultureInfo.
        /// </summary>
        [DebuggerStepThrough]
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var versionString = metadata.GetStringValue();
            return versionString != null ? CultureInfo.GetCultureInfo(versionString) : null;
        }
    }

    public class StreamObservable<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> reader;

        public StreamObservable(IAsyncStreamReader<T> reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Returns a disposable without reading from the stream or calling the observer.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new StreamDisposable<T>();
        }
    }

    public class StreamDisposable<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
