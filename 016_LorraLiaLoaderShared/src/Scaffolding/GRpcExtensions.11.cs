using System.Globalization;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Header access in one place: callers go through these pairs instead of touching the Metadata
/// extensions JwtToken, ClientVersion and ClientCulture directly.
/// </summary>
public static class GrpcExtensions
{
    public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> response)
    {
        return new StreamObservable<T>();
    }

    /// <summary>
    /// Reads the access token carried in call headers. SetStringValue writes it on the sending
    /// side.
    /// </summary>
    public static string GetStringValue(this Metadata metadata)
    {
        return metadata.JwtToken();
    }

    public static Version GetVersion(this Metadata metadata)
    {
        return metadata.ClientVersion();
    }

    public static void SetStringValue(this Metadata metadata, string apiToken)
    {
        metadata.JwtToken(apiToken);
    }

    public static void SetVersion(this Metadata metadata, Version version)
    {
        metadata.ClientVersion(version);
    }

    public static void SetCulture(this Metadata metadata, CultureInfo cultuer)
    {
        metadata.ClientCulture(cultuer);
    }


    public static CultureInfo GetCulture(this Metadata metadata)
    {
        return metadata.ClientCulture();
    }
}

public class StreamObservable<T> : IObservable<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        return new Subscription<T>();
    }
}

public class Subscription<T> : IDisposable
{
    public void Dispose()
    {
    }
}
