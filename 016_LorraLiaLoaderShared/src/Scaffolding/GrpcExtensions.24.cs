/*
 * Reads and writes the client version and culture as gRPC metadata headers: a caller sets them on
 * outgoing headers, and the receiver reads them back with the matching Get method. The string and
 * Version accessors share one header key, and culture travels as its culture name.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> responseStream)
    {
        return new ObservableStream<T>();
    }

    public static string GetMetadataString(this Metadata headers)
    {
        // Returns null when the header is absent, because Get yields null and the ?. stops there.
        return headers.Get(HeaderCollection.HeaderClientVersion)?.Value;
    }

    public static Version GetMetadataVersion(this Metadata headers)
    {
        // Version.Parse throws when the header is missing (null) or not in
        // major.minor[.build[.revision]] form; for example, "1.2.3" parses to 1.2.3.
        return Version.Parse(headers.GetMetadataString());
    }

    public static void SetMetadataString(this Metadata headers, string value)
    {
        // Add appends a new entry, so calling a setter twice leaves two entries under this key.
        headers.Add(HeaderCollection.HeaderClientVersion, value);
    }
    
    public static void SetMetadataVersion(this Metadata headers, Version version)
    {
        headers.Add(HeaderCollection.HeaderClientVersion, version.ToString());
    }

    public static void SetMetadataCulture(this Metadata headers, CultureInfo culture)
    {
        headers.Add(HeaderCollection.HeaderClientCulture, culture.Name);
    }

    public static CultureInfo GetMetadataCulture(this Metadata headers)
    {
        var cultureName = headers.Get(HeaderCollection.HeaderClientCulture)?.Value;
        // A missing header gives null instead of throwing, but an unknown culture name makes
        // GetCultureInfo throw CultureNotFoundException.
        return cultureName == null ? null : CultureInfo.GetCultureInfo(cultureName);
    }
}

public class ObservableStream<T> : IObservable<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        return new DisposableHandle<T>();
    }
}

public partial class DisposableHandle<T> : IDisposable
{
    public void Dispose()
    {
    }
}
