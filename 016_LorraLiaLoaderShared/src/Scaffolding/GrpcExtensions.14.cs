using System;
using System.Globalization;

namespace LorraLia.Loader.Shared.Scaffolding
{
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Grpc.Core;

    public static class GrpcExtensions
    {
        public static IObservable<T> ToObservable<T>(
            this IAsyncStreamReader<T> streamReader)
        {
            // Each subscription starts its own read loop over the same stream reader, so a reader
            // should have only one subscriber at a time.
            return Observable.Create<T>(subj =>
            {
                var lifetime = new DisposableWrapper<T>();
                // The loop runs on the thread pool, so OnNext, OnCompleted and OnError are raised
                // off the subscriber's thread.
                Task.Run(async () =>
                {
                    Func<CancellationToken, Task<bool>> moveNextMethod = streamReader.MoveNext;
                    // Disposing the returned wrapper is the only way the loop stops before the
                    // stream ends or fails.
                    while (!lifetime.CancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            var hasNext = await moveNextMethod(lifetime.CancellationToken)
                                .ConfigureAwait(false);
                            if (hasNext)
                            {
                                // Checked again after the await so an item that arrives after
                                // disposal is dropped rather than pushed to a gone subscriber.
                                if (lifetime.CancellationToken.IsCancellationRequested)
                                    return;

                                subj.OnNext(streamReader.Current);
                            }
                            else
                            {
                                subj.OnCompleted();
                                return;
                            }
                        }
                        catch (Exception e)
                        {
                            subj.OnError(e);
                            return;
                        }
                    }
                }, lifetime.CancellationToken);

                return lifetime;
            });
        }

        /// <summary>
        /// Returns null when no "version" header is present; the first matching entry wins if the
        /// header was added more than once.
        /// </summary>
        public static string GetStringValue(this Metadata requestHeaders)
        {
            return requestHeaders.FirstOrDefault(x => x.Key == "version")?.Value;
        }

        public static Version GetVersion(this Metadata requestHeaders)
        {
            // Throws when the header is missing or is not a valid version string.
            return Version.Parse(requestHeaders.GetStringValue());
        }

        public static void SetStringValue(this Metadata requestHeaders, string value)
        {
            // Adds rather than replaces, so calling this twice leaves two "version" entries and
            // readers see only the first.
            requestHeaders.Add("version", value);
        }

        public static void SetVersion(this Metadata requestHeaders, Version value)
        {
            requestHeaders.SetStringValue(value.ToString());
        }

        public static void SetCulture(this Metadata requestHeaders, CultureInfo value)
        {
            requestHeaders.Add("culture", value.Name);
        }

        public static CultureInfo GetCulture(this Metadata requestHeaders)
        {
            var cultureName = requestHeaders.FirstOrDefault(x => x.Key == "culture")?.Value;
            // A missing header falls back to the invariant culture; an unknown culture name
            // throws.
            return cultureName != null ? new CultureInfo(cultureName) : CultureInfo.InvariantCulture;
        }
    }

    public partial class ObservableSource<T> : IObservable<T>
    {
    }

    public partial class DisposableWrapper<T> : IDisposable
    {
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        internal CancellationToken CancellationToken => cts.Token;
    }
}
