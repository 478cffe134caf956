/*
 * Reads and writes client version, server version and culture entries in gRPC Metadata, and wraps
 * a server stream reader as an IObservable. Subscribing starts a background loop that pushes each
 * streamed item to the observer. The loop runs until the stream ends, fails or the subscription is
 * disposed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> stream)
    {
        return new ObservableStream<T>(stream);
    }

    public static string GetMetadataValue(this Metadata metadata)
    {
        // Single throws InvalidOperationException when the key is missing or present more than
        // once.
        return metadata.Single(x => x.Key == EyeAuthMetadataKeys.ClientVersion).Value;
    }

    public static Version GetVersionValue(this Metadata metadata)
    {
        return metadata.Single(x => x.Key == EyeAuthMetadataKeys.ServerVersion).Value.ParseVersion();
    }

    public static void SetMetadataValue(this Metadata metadata, string clientVersion)
    {
        // Metadata.Add appends, so setting the same key twice leaves two entries and makes the
        // matching getter's Single throw.
        metadata.Add(EyeAuthMetadataKeys.ClientVersion, clientVersion);
    }
    
    public static void SetVersionValue(this Metadata metadata, Version serverVersion)
    {
        metadata.Add(EyeAuthMetadataKeys.ServerVersion, serverVersion.ToString());
    }

    public static void SetCultureValue(this Metadata metadata, CultureInfo culture)
    {
        metadata.Add(EyeAuthMetadataKeys.CultureCode, culture.Name);
    }

    public static CultureInfo GetCultureValue(this Metadata metadata)
    {
        var cultureCode = metadata.Single(x => x.Key == EyeAuthMetadataKeys.CultureCode).Value;
        // GetCultureInfo throws CultureNotFoundException for an unknown name and returns a cached
        // read-only instance.
        return CultureInfo.GetCultureInfo(cultureCode);
    }
}

public class ObservableStream<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> stream;

    internal ObservableStream(IAsyncStreamReader<T> stream)
    {
        this.stream = stream;
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        var context = new Subscription<T>(observer, stream);
        return context;
    }
}

public class Subscription<T> : IDisposable
{
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

    internal Subscription(IObserver<T> observer, IAsyncStreamReader<T> stream)
    {
        var token = cancellation.Token;
        // The read loop starts at once on the thread pool, so observer callbacks arrive on pool
        // threads, possibly before Subscribe returns.
        Task.Run(() => ReadAll(observer, stream, token));
    }

    private static async Task ReadAll(IObserver<T> observer, IAsyncStreamReader<T> stream, CancellationToken token)
    {
        try
        {
            while (await stream.MoveNext(token))
            {
                observer.OnNext(stream.Current);
            }
            observer.OnCompleted();
        }
        catch (Exception ex)
        {
            // After Dispose the cancellation surfaces here and is swallowed, so the observer gets
            // neither OnError nor OnCompleted. An exception thrown by OnNext also lands here.
            if (!token.IsCancellationRequested)
            {
                observer.OnError(ex);
            }
        }
    }

    public void Dispose()
    {
        cancellation.Cancel();
    }
}
