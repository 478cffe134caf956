using System;
using System.Globalization;
using System.Reactive.Linq;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Helpers that read and write the auth token, client version and culture as gRPC headers, keyed by
/// EyeAuthMetadata member names, so the header keys follow any rename of those members.
/// </summary>
public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
    {
        // Completion or failure is reported exactly once: any exception from MoveNext ends the
        // sequence through OnError instead of escaping the subscription.
        return Observable.Create<T>(async observer =>
        {
            try
            {
                while (await streamReader.MoveNext())
                    observer.OnNext(streamReader.Current);
                observer.OnCompleted();
            }
            catch (Exception exception)
            {
                observer.OnError(exception);
            }
        });
    }
    
    /// <summary>
    /// Returns null when the auth-token header is absent.
    /// </summary>
    public static string GetStringValue(this Metadata metadata) => metadata.Get(nameof(EyeAuthMetadata.AuthToken))?.Value;
    
    public static Version GetVersion(this Metadata metadata)
    {
        var raw = metadata.Get(nameof(EyeAuthMetadata.ClientVersion));
        // A binary header has no text value to parse, so it is rejected with its bytes dumped into
        // the message.
        if (raw?.IsBinary ?? false)
            throw new ArgumentException($"Malformed value for binary header with key {raw.Key}: {raw.ValueBytes.DumpToText()}");
        // A missing header falls through to parsing an empty string, so Version.Parse throws
        // rather than returning null.
        return Version.Parse(raw?.Value ?? string.Empty);
    }

    public static void SetStringValue(this Metadata metadata, string authToken) => metadata.Add(nameof(EyeAuthMetadata.AuthToken), authToken);
    public static void SetVersion(this Metadata metadata, Version clientVersion) => metadata.Add(nameof(EyeAuthMetadata.ClientVersion), clientVersion.ToString());
    public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo) => metadata.Add(nameof(EyeAuthMetadata.ClientLang), cultureInfo.Name);
    /// <summary>
    /// A missing language header yields the invariant culture; an unknown culture name throws from
    /// GetCultureInfo.
    /// </summary>
    public static CultureInfo GetCulture(this Metadata metadata) => CultureInfo.GetCultureInfo(metadata.Get(nameof(EyeAuthMetadata.ClientLang))?.Value ?? CultureInfo.InvariantCulture.Name);
}
