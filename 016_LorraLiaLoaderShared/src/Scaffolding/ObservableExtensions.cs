/*
 * Writes and reads token, version and culture headers on gRPC metadata, and wraps a stream reader
 * as an IObservable. Subscribing starts a background loop that pushes each streamed item to the
 * observer. Disposing the returned handle cancels that loop through its token.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new GrpcStreamObservable<T>(reader);
    }
    
    public static string? GetStringValue(this Metadata metadata)
    {
        return metadata.Get("token")?.Value;
    }
    
    public static Version GetVersion(this Metadata metadata)
    {
        return metadata.Get("version") is not { } version ? new Version(0, 0, 0, 0) : new Version(version.Value);
    }

    public static void SetStringValue(this Metadata metadata, string token)
    {
        metadata.Add("token", token);
    }

    public static void SetVersion(this Metadata metadata, Version authToken)
    {
        metadata.Add("version", authToken.ToString());
    }
    
    public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
    {
        // CultureInfo.ToString gives its name, such as en-US, which GetCulture parses back.
        metadata.Add("culture", cultureInfo.ToString());
    }
    
    public static CultureInfo? GetCulture(this Metadata metadata)
    {
        return metadata.Get("culture") is not { } version ? null : new CultureInfo(version.Value);
    }
}

public class GrpcStreamObservable<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> reader;

    public GrpcStreamObservable(IAsyncStreamReader<T> reader)
    {
        this.reader = reader;
    }

    #region IObservable<T> Members
    /// <summary>
    /// Returns at once; callbacks arrive on a thread-pool thread, and each call starts its own loop
    /// on the one shared reader.
    /// </summary>
    public IDisposable Subscribe(IObserver<T> observer)
    {
        var subscription = new StreamDisposable<T>();
        Task.Run(async () =>
        {
            try
            {
                // Cancellation after Dispose, like any exception from the stream or OnNext, ends
                // in OnError rather than OnCompleted.
                while (await reader.MoveNext(subscription.CancellationToken))
                {
                    observer.OnNext(reader.Current);
                }
                observer.OnCompleted();
            }
            catch (Exception e)
            {
                observer.OnError(e);
            }
        });
        return subscription;
    }
    #endregion
}

public partial class StreamDisposable<T> : IDisposable
{
    /// <summary>
    /// There is one source per subscription, and only Dispose cancels it.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = new();

    public CancellationToken CancellationToken => cancellationTokenSource.Token;

    public void Dispose()
    {
        cancellationTokenSource.Cancel();
    }
}
