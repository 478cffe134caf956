using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    using System;
    using System.Globalization;

    public static class GrpcStreamExtensions
    {
        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> source)
        {
            return new StreamObservable<T>(source);
        }

        public static string GetStringValue(this Metadata self)
        {
            return self.Get("license")?.Value;
        }
        
        /// <summary>
        /// A missing or empty header yields 0.0.0 so callers can compare versions without a null
        /// check. Text that is present but malformed makes the Version constructor throw. Text like
        /// "1.2" parses with Build set to -1.
        /// </summary>
        public static Version GetVersion(this Metadata self)
        {
            var versionText = self.Get("client_version")?.Value;
            if (string.IsNullOrEmpty(versionText))
            {
                return new Version(0, 0, 0);
            }
            return new Version(versionText);
        }

        /// <summary>
        /// Add appends an entry, so calling this twice leaves two "license" entries in the
        /// metadata. gRPC metadata keys must be lowercase, which these literals are.
        /// </summary>
        public static void SetStringValue(this Metadata self, string value)
        {
            self.Add(new Metadata.Entry("license", value));
        }

        public static void SetVersion(this Metadata self, Version value)
        {
            self.Add(new Metadata.Entry("client_version", value.ToString()));
        }

        public static void SetCulture(this Metadata self, CultureInfo culture)
        {
            self.Add(new Metadata.Entry("client_ui_culture", culture.Name));
        }

        /// <summary>
        /// Neutral cultures such as "en" are not returned; they fall back to the invariant culture,
        /// as a blank header does. A name that is not a known culture makes GetCultureInfo throw.
        /// </summary>
        public static CultureInfo GetCulture(this Metadata self)
        {
            var text = self.Get("client_ui_culture")?.Value;
            if (!string.IsNullOrWhiteSpace(text))
            {
                var culture = CultureInfo.GetCultureInfo(text);
                if (!culture.IsNeutralCulture)
                {
                    return culture;
                }
            }
            
            return CultureInfo.InvariantCulture;
        }
    }

    /// <summary>
    /// Wraps a gRPC stream reader as an observable; each subscription gets its own handle.
    /// </summary>
    public partial class StreamObservable<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> source;

        public StreamObservable(IAsyncStreamReader<T> source)
        {
            this.source = source;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new ResourceHandle<T>(observer);
        }
    }

    public class ResourceHandle<T> : IDisposable
    {
        private readonly IObserver<T> observer;

        public ResourceHandle(IObserver<T> observer)
        {
            this.observer = observer;
        }

        public void Dispose()
        {
        }
    }
}
