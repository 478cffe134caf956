/*
 * Reads and writes gRPC metadata entries for a license string, a loader version and a culture.
 * Also turns a server stream reader into an IObservable. Each Subscribe starts its own background
 * task that pulls items from the stream and pushes them to the observer. The task stops when the
 * stream ends or fails, or when the returned handle is disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> stream)
    {
        return new ObservableAdapter<T>(stream);
    }
        
    public static string GetMetadataString(this Metadata metadata)
    {
        // The null-conditional makes a missing entry return null instead of throwing.
        return metadata.Get("license")?.Value;
    }
        
    public static Version GetMetadataVersion(this Metadata metadata)
    {
        // Unlike GetMetadataString, a missing header passes null to Version.Parse, which throws.
        return Version.Parse(metadata.Get("loader-version")?.Value);
    }
        
    public static void SetMetadataString(this Metadata metadata, string license)
    {
        // Add appends rather than replaces, so calling this twice leaves two entries under the
        // same key.
        metadata.Add(new Metadata.Entry("license", license));
    }
        
    public static void SetMetadataVersion(this Metadata metadata, Version version)
    {
        metadata.Add(new Metadata.Entry("loader-version", version.ToString()));
    }
        
    public static void SetMetadataCulture(this Metadata metadata, System.Globalization.CultureInfo cultureInfo)
    {
        metadata.Add(new Metadata.Entry("culture", cultureInfo.ToString()));
    }
        
    public static System.Globalization.CultureInfo GetMetadataCulture(this Metadata metadata)
    {
        // CultureInfo.GetCultureInfo throws when the entry is missing or names an unknown culture.
        return System.Globalization.CultureInfo.GetCultureInfo(metadata.Get("culture")?.Value);
    }
}

public class ObservableAdapter<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> streamReader;

    internal ObservableAdapter(IAsyncStreamReader<T> streamReader)
    {
        this.streamReader = streamReader;
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        // Reading starts inside the handle's constructor, so items may reach the observer before
        // Subscribe has returned.
        return new DisposableHandle<T>(streamReader, observer);
    }
}

public class DisposableHandle<T> : IDisposable
{
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

    internal DisposableHandle(IAsyncStreamReader<T> streamReader, IObserver<T> observer)
    {
        var token = cancellation.Token;
        // The task is not kept anywhere. ReadAll reports every outcome through the observer
        // instead.
        Task.Run(() => ReadAll(streamReader, observer, token));
    }

    private static async Task ReadAll(IAsyncStreamReader<T> streamReader, IObserver<T> observer, CancellationToken token)
    {
        try
        {
            while (await streamReader.MoveNext(token))
            {
                observer.OnNext(streamReader.Current);
            }
            // Reached only when MoveNext returns false, meaning the server ended the stream
            // normally.
            observer.OnCompleted();
        }
        catch (Exception) when (token.IsCancellationRequested)
        {
        }
        catch (Exception e)
        {
            // Exceptions raised after Dispose are swallowed by the filter above, so OnError
            // reports only failures while the subscription is live.
            observer.OnError(e);
        }
    }

    public void Dispose()
    {
        // Cancels the token passed to MoveNext. The exception this causes is swallowed, so the
        // observer then receives neither OnCompleted nor OnError.
        cancellation.Cancel();
    }
}
