/*
 * Reads and writes gRPC call metadata for client version, product type and locale, and exposes the
 * user agent. It also wraps a response stream reader as an observable. Each Set method appends a
 * header entry. Each Find or Get method returns the value of the first entry whose key matches,
 * ignoring case. Writing a header twice therefore adds a second entry that lookups never reach.
 * Reader and writer share the header names, which are repeated as local constants in each method,
 * so renaming one means changing both sides.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using LorraLia.Loader.Shared.Api;
using Grpc.Core;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TordaLor;
using ProtoBuf.Grpc;
using Unity;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class GrpcExtensions
    {
        public static IObservable<T> AsObservable<T>([NotNull] this IAsyncStreamReader<T> reader)
        {
            return new GrpcStreamObservable<T>(reader);
        }

        public static string FindUserAgent([NotNull] this Metadata metadata)
        {
            return metadata.FirstOrDefault(x => string.Equals(x.Key, "User-Agent", StringComparison.OrdinalIgnoreCase))?.Value;
        }

        /// <summary>
        /// Returns null when the header is absent; a present but malformed value makes
        /// Version.Parse throw rather than return null.
        /// </summary>
        public static Version FindClientVersion([NotNull] this Metadata metadata)
        {
            const string clientVersionHeader = @"x-client-version";
            return metadata.FirstOrDefault(x => string.Equals(x.Key, clientVersionHeader, StringComparison.OrdinalIgnoreCase))?.Value is { } str
                ? Version.Parse(str)
                : null;
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and throws on an unknown name; only a missing header
        /// falls back to ProductType.Undefined.
        /// </summary>
        public static ProductType FindProductType([NotNull] this Metadata metadata)
        {
            const string productTypeHeader = @"x-client-product";
            return metadata.FirstOrDefault(x => string.Equals(x.Key, productTypeHeader, StringComparison.OrdinalIgnoreCase))?.Value is { } str
                ? Enum.Parse<ProductType>(str)
                : ProductType.Undefined;
        }

        public static void SetClientVersion([NotNull] this Metadata metadata, [NotNull] string version)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            if (version == null)
            {
                throw new ArgumentNullException(nameof(version));
            }

            const string clientVersionHeader = @"x-client-version";
            metadata.Add(new Metadata.Entry(clientVersionHeader, version));
        }
        
        /// <summary>
        /// Stores version.ToString(), so a Version of 1.2.3 is sent as "1.2.3" and
        /// FindClientVersion parses it back to the same value.
        /// </summary>
        public static void SetClientVersion([NotNull] this Metadata metadata, [NotNull] Version version)
        {
            SetClientVersion(metadata, version.ToString());
        }

        public static void SetProductType([NotNull] this Metadata metadata, ProductType productType)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            const string productTypeHeader = @"x-client-product";
            metadata.Add(new Metadata.Entry(productTypeHeader, productType.ToString()));
        }

        /// <summary>
        /// The culture name is written wrapped by Enquote, and GetLocale strips it with Unquote, so
        /// the two must stay paired.
        /// </summary>
        public static void SetLocale([NotNull] this Metadata metadata, [NotNull] CultureInfo locale)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            if (locale == null)
            {
                throw new ArgumentNullException(nameof(locale));
            }

            const string localeHeader = @"x-client-locale";
            metadata.Add(new Metadata.Entry(localeHeader, locale.Name.Enquote()));
        }

        /// <summary>
        /// A missing header yields InvariantCulture, but an unknown culture name makes the
        /// CultureInfo constructor throw.
        /// </summary>
        public static CultureInfo GetLocale([NotNull] this Metadata metadata)
        {
            const string localeHeader = @"x-client-locale";
            return metadata.FirstOrDefault(x => string.Equals(x.Key, localeHeader, StringComparison.OrdinalIgnoreCase))?.Value is { } str
                ? new CultureInfo(str.Unquote())
                : CultureInfo.InvariantCulture;
        }
    }
}
