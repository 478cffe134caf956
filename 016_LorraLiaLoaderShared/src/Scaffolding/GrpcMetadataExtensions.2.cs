/*
 * Bridges gRPC calls to the rest of the program. A server stream reader becomes an Rx observable,
 * and the session token, client version and client culture are carried as metadata headers. Each
 * Set method adds one header on the sending side, and the matching Get method expects exactly one
 * header with that key on the receiving side.
 */
using Grpc.Core;
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class GrpcMetadataExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            // Observable.Create with an async body passes in a token that is cancelled when the
            // subscription is disposed. An exception from the task, such as one thrown by
            // MoveNext, reaches the observer as OnError. Each subscription starts its own loop
            // over the same reader, so subscribe only once.
            return Observable.Create<T>((subscription, token) => MessageReceiveTask(subscription, token));

            async Task MessageReceiveTask(IObserver<T> subscription, CancellationToken token)
            {
                while (await streamReader.MoveNext(token))
                {
                    var message = streamReader.Current;
                    // A message that was already read when cancellation arrives is dropped, not
                    // delivered, and the loop ends.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    subscription.OnNext(message);
                }

                // This runs both at the normal end of the stream and after a cancellation break.
                subscription.OnCompleted();
            }
        }

        /// <summary>
        /// Single throws InvalidOperationException if the header is missing or appears more than
        /// once.
        /// </summary>
        public static string GetMetadataValue(this Metadata metadata)
            => metadata.Single(x => x.Key == EyeAuraConstants.UserSessionInfoHttpHeader).Value;

        public static Version GetMetadataVersion(this Metadata metadata)
            => Version.Parse(metadata.Single(x => x.Key == EyeAuraConstants.UserVersionHttpHeader).Value);
        /// <summary>
        /// SetMetadataCulture sends only the two-letter language name, so a client culture of en-US
        /// arrives here as the neutral culture en.
        /// </summary>
        public static CultureInfo GetMetadataCulture(this Metadata metadata)
       => CultureInfo.GetCultureInfo(metadata.Single(x => x.Key == EyeAuraConstants.UserCultureHttpHeader).Value);

        public static void SetMetadataValue(this Metadata metadata, string token)
        {
            // Add appends rather than replaces, so setting the same header twice makes the
            // matching Get method throw.
            metadata.Add(EyeAuraConstants.UserSessionInfoHttpHeader, token);
        }

        public static void SetMetadataVersion(this Metadata metadata, Version clientVersion)
        {
            metadata.Add(EyeAuraConstants.UserVersionHttpHeader, clientVersion.ToString());
        }

        public static void SetMetadataCulture(this Metadata metadata, CultureInfo culture)
        {
            metadata.Add(EyeAuraConstants.UserCultureHttpHeader, culture.TwoLetterISOLanguageName);
        }
    }

    public partial class StreamObservable<T> : IObservable<T>
    {
    }

    public partial class StreamDisposable<T> : IDisposable
    {
    }
}
