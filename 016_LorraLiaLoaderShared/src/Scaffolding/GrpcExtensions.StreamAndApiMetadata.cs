/*
 * Extension helpers that write fixed gRPC metadata entries for an API token, a client version and
 * a culture, and read them back. Each setter adds an entry under "api_token", "client_version" or
 * "api_culture", and the matching getter looks up the same key and converts the text. Metadata.Add
 * appends rather than replaces, so each setter is meant to be called once per metadata instance.
 * ToObservable wraps an async stream reader in a StreamObservable.
 */
namespace LorraLia.Loader.Shared.Scaffolding;

using System;
using System.Globalization;
using Grpc.Core;

public static partial class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> asyncStream)
    {
        return new StreamObservable<T>(asyncStream);
    }

    public static string? GetStringValue(this Metadata metadata)
    {
        return metadata.Get("api_token")?.Value;
    }

    public static Version? GetVersion(this Metadata metadata)
    {
        var versionStr = metadata.Get("client_version")?.Value;
        // Null or malformed text yields null instead of throwing; for example "1.2" parses but
        // "abc" does not.
        return Version.TryParse(versionStr, out var version) ? version : null;
    }

    public static void SetStringValue(this Metadata metadata, string apiToken)
    {
        metadata.Add("api_token", apiToken);
    }

    public static void SetVersion(this Metadata metadata, Version apiVersion)
    {
        // Version.ToString writes only the components that were set, such as "1.2.3", and
        // GetVersion parses that text back.
        metadata.Add("client_version", apiVersion.ToString());
    }

    public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
    {
        // Stores a name such as "pt-BR". The invariant culture has an empty name, which GetCulture
        // treats as missing.
        metadata.Add("api_culture", cultureInfo.Name);
    }
    
    public static CultureInfo? GetCulture(this Metadata metadata)
    {
        var cultureName = metadata.Get("api_culture")?.Value;
        try
        {
            // A missing or empty entry falls back to en-US.
            if (string.IsNullOrEmpty(cultureName))
            {
                return new CultureInfo("en-US"); 
            }
            var cultureInfo = new CultureInfo(cultureName);
            return cultureInfo;
        }
        catch (Exception ex)
        {
            // An unknown name makes the CultureInfo constructor throw. The error is logged to
            // stderr and en-US is returned, so both paths give a non-null culture.
            Console.Error.WriteLine($"Failed to retrieve culture with name {cultureName}, error msg: {ex}");
            return new CultureInfo("en-US");
        }
    }
}

/// <summary>
/// Holds the reader passed in by ToObservable. Because the constructor is internal, code outside
/// this assembly gets an instance through that method.
/// </summary>
public class StreamObservable<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> asyncStream;

    internal StreamObservable(IAsyncStreamReader<T> asyncStream)
    {
        this.asyncStream = asyncStream;
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        return new StreamSubscription<T>(observer);
    }
}

/// <summary>
/// Returned by StreamObservable.Subscribe and keeps the observer it was given.
/// </summary>
public class StreamSubscription<T> : IDisposable
{
    private readonly IObserver<T> observer;

    internal StreamSubscription(IObserver<T> observer)
    {
        this.observer = observer;
    }

    public void Dispose()
    {
    }
}
