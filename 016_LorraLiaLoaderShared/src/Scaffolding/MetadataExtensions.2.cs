/*
 * Bridges gRPC types to the rest of the code. A server stream reader becomes an observable, and
 * helper methods read and write the client_version and culture metadata headers. The Get methods
 * expect the matching Set methods to have added the header on the other side of the call.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class MetadataExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
        {
            // The loop pulls items until the stream ends or the subscription is disposed, pushing
            // each one with OnNext; when the async body returns, Rx sends OnCompleted, and an
            // exception from MoveNext becomes OnError.
            return Observable.Create<T>(async (obs, token) =>
                {
                    while (!token.IsCancellationRequested && await reader.MoveNext(token))
                        obs.OnNext(reader.Current);
                })
                .ObserveOn(TaskPoolScheduler.Default);
        }

        public static string GetStringHeader(this Metadata metadata)
        {
            // Metadata.Get returns null for a missing header, so this throws
            // NullReferenceException when client_version was never set.
            return metadata.Get("client_version").Value;
        }

        public static Version GetVersionHeader(this Metadata metadata)
        {
            // Version.Parse accepts text such as "1.2.3" and throws FormatException on text such
            // as "abc".
            return Version.Parse(GetStringHeader(metadata));
        }

        public static void SetStringHeader(this Metadata metadata, string clientVersion)
        {
            // Add appends, so calling a setter twice leaves two client_version entries, and Get
            // returns the last one.
            metadata.Add("client_version", clientVersion);
        }

        public static void SetVersionHeader(this Metadata metadata, Version clientVersion)
        {
            metadata.Add("client_version", clientVersion.ToString());
        }

        public static void SetCultureHeader(this Metadata metadata, CultureInfo culture)
        {
            metadata.Add("culture", culture.Name);
        } 
        
        public static CultureInfo GetCultureHeader(this Metadata metadata)
        {
            var cultureName = metadata.Get("culture")?.Value;
            // A missing or blank header falls back to InvariantCulture; an unknown culture name
            // makes GetCultureInfo throw CultureNotFoundException.
            return !string.IsNullOrWhiteSpace(cultureName) ? CultureInfo.GetCultureInfo(cultureName) : CultureInfo.InvariantCulture;
        }
    }

    public partial class ObservableStream<T> : IObservable<T>
    {
    }

    public partial class SubscriptionHandle<T> : IDisposable
    {
    }
}
