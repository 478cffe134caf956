/*
 * Adds helpers for gRPC call metadata and server streams. The Set methods write client version,
 * culture and a user value under fixed header keys, and the Get methods read the same keys back
 * with fallbacks. ToObservable turns an async stream reader into an IObservable. Each subscription
 * pumps the stream on a background task and pushes items to the observer. The returned handle
 * cancels that pump when disposed, through a CancellationTokenSource that only the two of them
 * share.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;


namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
    {
        return new ObservableSource<T>(streamReader);
    }

    public static string GetVersionText(this Metadata metadata)
    {
        // The fallback "*" stands for any version when the caller sent no "version" header.
        var entry = metadata.Get("version");
        return entry?.Value ?? "*";
    }

    public static Version GetVersion(this Metadata metadata)
    {
        var entry = metadata.Get("version");
        if (entry is not null)
        {
            // A header that is not a valid version string makes the Version constructor throw.
            return new Version(entry.Value);
        }

        // With no header, the result is the parameterless Version, 0.0, rather than null.
        return new Version();
    }

    public static void SetText(this Metadata metadata, string value)
    {
        // The value goes under the "user" key, whatever its text.
        metadata.Add("user", value);
    }

    public static void SetVersion(this Metadata metadata, [NotNull] Version value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // Version.ToString gives the same dotted form, such as "1.2.3", that GetVersion parses
        // back.
        metadata.Add("version", value.ToString());
    }

    public static void SetCulture(this Metadata metadata, [NotNull] CultureInfo value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // Only the culture name, such as "en-US", is sent. GetCulture rebuilds the culture from
        // it.
        metadata.Add("culture", value.Name);
    }

    public static CultureInfo GetCulture(this Metadata metadata)
    {
        var value = metadata.Get("culture");
        if (value is not null)
        {
            // An unknown culture name makes GetCultureInfo throw instead of falling back.
            var culture = CultureInfo.GetCultureInfo(value.Value);
            return culture;
        }

        {
            // A missing header falls back to the culture of the thread handling the call.
            return CultureInfo.CurrentCulture;
        }
    }
}

/// <summary>
/// Each call to Subscribe starts its own read loop over the one shared reader. Only one
/// subscription should be active at a time.
/// </summary>
public class ObservableSource<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> streamReader;

    public ObservableSource(IAsyncStreamReader<T> streamReader)
    {
        this.streamReader = streamReader;
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        var cancellationTokenSource = new CancellationTokenSource();
        // The handle and the loop share this token source: disposing the handle cancels the token
        // that MoveNext and the checks below observe.
        var subscription = new DisposableHandle<T>(cancellationTokenSource);
        var cancellationToken = cancellationTokenSource.Token;
        // The task is discarded on purpose. Its results and errors reach the caller only through
        // the observer.
        _ = Task.Run(
            async () =>
            {
                try
                {
                    // A subscription disposed before the task starts reading ends here and reports
                    // cancellation, with no items.
                    cancellationToken.ThrowIfCancellationRequested();

                    while (await streamReader.MoveNext(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        var item = streamReader.Current;

                        observer.OnNext(item);
                        // Checking after each OnNext stops delivery as soon as the subscriber
                        // disposes, even when MoveNext would still return buffered items.
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    // Once cancellation was requested, any failure is wrapped as
                    // TaskCanceledException, so the observer can tell disposal apart from a stream
                    // fault.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        observer.OnError(new TaskCanceledException("Task was canceled", ex));
                    }
                    else
                    {
                        observer.OnError(ex);
                    }
                }
            },
            cancellationToken);

        return subscription;
    }
}

public class DisposableHandle<T> : IDisposable
{
    private readonly CancellationTokenSource cancellationTokenSource;

    public DisposableHandle(CancellationTokenSource cancellationTokenSource)
    {
        this.cancellationTokenSource = cancellationTokenSource;
    }

    public void Dispose()
    {
        cancellationTokenSource.Cancel();
    }
}
