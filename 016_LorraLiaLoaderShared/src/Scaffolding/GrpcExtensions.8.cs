using System;
using System.Globalization;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        /// <summary>
        /// Wraps a server stream so callers can subscribe instead of looping over MoveNext.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
        {
            return new ObservableAdapter<T>(reader);
        }
        
        /// <summary>
        /// Reads the "loader_version" header, which is separate from the "version" header read by
        /// GetVersion.
        /// </summary>
        public static string GetStringValue(this Metadata metadata)
        {
            return metadata.GetValue("loader_version");
        }
        
        public static Version GetVersion(this Metadata metadata)
        {
            // A missing or unparsable "version" header yields 0.0 rather than throwing, so callers
            // see the lowest possible version.
            return Version.TryParse(metadata.GetValue("version"), out var version)
                ? version
                : new Version(0, 0);
        }
        
        /// <summary>
        /// Add appends, so calling this twice leaves two "loader_version" entries in the headers.
        /// </summary>
        public static void SetStringValue(this Metadata metadata, string version)
        {
            metadata.Add("loader_version", version);
        }
        
        public static void SetVersion(this Metadata metadata, Version version)
        {
            metadata.Add("version", version.ToString());
        }
        
        public static void SetCulture(this Metadata metadata, CultureInfo culture)
        {
            metadata.Add("culture", culture.Name);
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            // Unlike GetVersion there is no fallback: a missing or unknown culture name makes
            // GetCultureInfo throw.
            return CultureInfo.GetCultureInfo(metadata.GetValue("culture"));
        }
    }

    public partial class ObservableAdapter<T> : IObservable<T>
    {
    }

    public partial class Subscription<T> : IDisposable
    {
    }
}
