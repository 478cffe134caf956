using System;
using System.Globalization;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        /// <summary>
        /// Wraps the stream in an ObservableSource; reading and subscription behaviour are defined
        /// there.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> stream)
        {
            return new ObservableSource<T>(stream);
        }

        public static string GetTextValue(this Metadata metadata)
        {
            // Returns the raw header text. Metadata.Get yields null when the header is absent, so
            // reading Value then throws.
            return metadata.Get("x-loader-version").Value;
        }

        public static Version GetVersionValue(this Metadata metadata)
        {
            var userAgentPayload = metadata.Get("x-loader-version").Value;
            // Version.Parse throws on text that is not a dotted version such as "1.2.3".
            return Version.Parse(userAgentPayload);
        }

        public static void SetTextValue(this Metadata metadata, string version)
        {
            // Add appends rather than replaces, so calling a setter twice leaves two entries for
            // the same key.
            metadata.Add("x-loader-version", version);
        }

        public static void SetVersionValue(this Metadata metadata, Version version)
        {
            metadata.Add("x-loader-version", version.ToString());
        }

        public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            metadata.Add("x-locale", cultureInfo.ToString());
        }

        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var locale = metadata.Get("x-locale").Value;
            // Throws CultureNotFoundException for an unknown culture name.
            return CultureInfo.GetCultureInfo(locale);
        }
    }
}
