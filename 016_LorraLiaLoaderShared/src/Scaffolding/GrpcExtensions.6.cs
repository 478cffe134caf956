/*
 * Reads and writes the Token, ClientVersion and Culture entries of gRPC metadata, and wraps a
 * stream reader as an IObservable. Each getter takes the first text entry whose key matches
 * ignoring case, skips binary entries, and has its own fallback when the entry is missing.
 */
using System;
using System.Globalization;
using System.Linq;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable <T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new AsyncStreamObservable<T>(reader);
    }

    public static string GetToken(this Metadata metadata)
    {
        return metadata.FirstOrDefault(x => !x.IsBinary && "Token".Equals(x.Key, StringComparison.OrdinalIgnoreCase))?.Value;
    }

    public static Version GetClientVersion(this Metadata metadata)
    {
        var clientVersion = metadata.FirstOrDefault(x => !x.IsBinary && "ClientVersion".Equals(x.Key, StringComparison.OrdinalIgnoreCase))?.Value;
        // A missing or unparsable value gives version 0.0 rather than null, so callers can compare
        // versions without a null check.
        return clientVersion != null && Version.TryParse(clientVersion, out var version) ? version : new Version();
    }

    public static void AddToken(this Metadata metadata, string value)
    {
        metadata.Add(new Metadata.Entry("Token", value));
    }

    public static void AddClientVersion(this Metadata metadata, Version value)
    {
        metadata.Add(new Metadata.Entry("ClientVersion", value.ToString(4)));
    }

    public static void AddCulture(this Metadata metadata, CultureInfo value)
    {
        metadata.Add(new Metadata.Entry("Culture", value.Name));
    }

    public static CultureInfo GetCulture(this Metadata metadata)
    {
        var culture = metadata.FirstOrDefault(x => !x.IsBinary && "Culture".Equals(x.Key, StringComparison.OrdinalIgnoreCase))?.Value;
        // A missing entry gives the invariant culture, and an unknown name makes GetCultureInfo
        // throw.
        return culture == null ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(culture);
    }
}
