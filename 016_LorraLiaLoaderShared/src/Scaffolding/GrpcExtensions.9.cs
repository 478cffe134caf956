/*
 * Extension helpers for gRPC: one wraps an async stream reader as an IObservable, and the rest
 * write application version and culture strings into call Metadata or parse them back out. The
 * getters look values up through LorraLiaHttpHeaderProvider keys, while the setters add entries
 * under HttpClientAppVersionProvider keys.
 */
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using Grpc.Core;
using TordaLor.Grpc;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new StreamObservable<T>(reader);
    }
    
    public static string? GetMetadataText(this Metadata headers)
    {
        return headers.GetValue(LorraLiaHttpHeaderProvider.HeaderApplicationVersion);
    }

    public static Version GetMetadataVersion(this Metadata headers)
    {
        var versionStr = headers.GetValue(LorraLiaHttpHeaderProvider.HeaderApplicationVersion);
        // Version.Parse throws when the header value is null or not a dotted version, while for
        // example "1.2.3" parses to 1.2.3.
        return Version.Parse(versionStr);
    }

    public static void SetMetadataText(this Metadata headers, string version)
    {
        // Metadata.Add appends, so calling this twice leaves two entries for the key.
        headers.Add(HttpClientAppVersionProvider.Header, version);
    }
    
    public static void SetMetadataVersion(this Metadata headers, Version version)
    {
        headers.SetMetadataText(version.ToString());
    }
    
    public static void SetMetadataCulture(this Metadata headers, CultureInfo cultureInfo)
    {
        headers.Add(HttpClientAppVersionProvider.HeaderApplicationCulture, cultureInfo.ToString());
    }

    public static CultureInfo GetMetadataCulture(this Metadata headers)
    {
        var value = headers.GetValue(LorraLiaHttpHeaderProvider.HeaderApplicationCulture);
        // GetCultureInfo throws for a null or unknown culture name, and returns a cached read-only
        // instance.
        return CultureInfo.GetCultureInfo(value);
    }
}
