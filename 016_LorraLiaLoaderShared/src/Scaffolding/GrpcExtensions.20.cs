using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Helpers that carry the token, client version and culture in remote-call headers, and adapt a
    /// server stream to an observable.
    /// </summary>
    public static class GrpcExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            return new StreamObservable<T>(streamReader);
        }
        
        /// <summary>
        /// Reads the "token" header that SetValue writes; the same key must be used on both sides.
        /// </summary>
        public static string GetValue(this Metadata metadata)
        {
            return metadata.GetValue("token");
        }

        /// <summary>
        /// Version.Parse throws when the header is missing or malformed, so a caller gets an
        /// exception instead of a default version.
        /// </summary>
        public static Version GetVersion(this Metadata metadata)
        {
            var clientVersion = metadata.GetValue("clientVersion");
            return Version.Parse(clientVersion);
        }
        
        public static void SetValue(this Metadata metadata, string token)
        {
            metadata.Add("token", token);
        }
        
        public static void SetVersion(this Metadata metadata, Version clientVersion)
        {
            metadata.Add("clientVersion", clientVersion.ToString());
        }
        
        /// <summary>
        /// The culture's name, such as "en-US", is stored; GetCulture turns it back into a specific
        /// culture.
        /// </summary>
        public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            metadata.Add("cultureInfo", cultureInfo.ToString());
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            return CultureInfo.CreateSpecificCulture(metadata.GetValue("cultureInfo"));
        }
    }

    public class StreamObservable<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> streamReader;

        public StreamObservable(IAsyncStreamReader<T> streamReader)
        {
            this.streamReader = streamReader;
        }

        /// <summary>
        /// Each subscription reads the same reader on its own background task, so it should be
        /// subscribed once.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new DisposableScope<T>();
            Task.Run(async () =>
            {
                try
                {
                    // Disposing the returned scope cancels MoveNext, which then ends in OnError
                    // rather than OnCompleted.
                    while (await streamReader.MoveNext(subscription.Token))
                    {
                        observer.OnNext(streamReader.Current);
                    }
                    // OnCompleted runs only when the server ends the stream normally; any
                    // exception, including cancellation, goes to OnError.
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }
            });
            return subscription;
        }
    }
    
    /// <summary>
    /// Dispose only cancels the token; the token source itself is not disposed.
    /// </summary>
    public class DisposableScope<T> : IDisposable
    {
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        internal CancellationToken Token => cancellationTokenSource.Token;

        public void Dispose()
        {
            cancellationTokenSource.Cancel();
        }
    }
}
