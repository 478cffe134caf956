using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Net.Mime;
using Grpc.Core;
using Grpc.Core.Interceptors;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Helpers for streamed gRPC calls and for the user, version and culture entries carried in
    /// call metadata.
    /// </summary>
    public static class GrpcExtensions
    {
        /// <summary>
        /// Replays a server stream as an observable: each MoveNext result is pushed in order, and
        /// completion is signalled only after the stream reports no more items.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            return Observable.Create<T>(async stream =>
            {
                // A failing MoveNext ends the loop by exception, and Observable.Create forwards it
                // as OnError instead of OnCompleted.
                while (await streamReader.MoveNext())
                {
                    stream.OnNext(streamReader.Current);
                }
                stream.OnCompleted();
            });
        }

        /// <summary>
        /// Returns null when no "username" entry exists; SingleOrDefault throws if the key appears
        /// more than once.
        /// </summary>
        public static string GetVersionText(this Metadata metadata) => metadata.SingleOrDefault(x => x.Key == "username")?.Value;
        
        /// <summary>
        /// Returns null both when the entry is absent and when its text is not a valid Version, for
        /// example "1.2" parses but "abc" does not.
        /// </summary>
        public static Version GetVersion(this Metadata metadata) => Version.TryParse(metadata.SingleOrDefault(x => x.Key == "clientversion")?.Value, out var result) ? result : null;

        public static void SetVersionText(this Metadata metadata, string value) => metadata.Add("username", value);
        
        /// <summary>
        /// Grpc.Core stores metadata keys in lower case, so "clientVersion" is read back by
        /// GetVersion under "clientversion".
        /// </summary>
        public static void SetVersion(this Metadata metadata, Version value) => metadata.Add("clientVersion", $"{value}");
        
        public static void SetCulture(this Metadata metadata, CultureInfo value) => metadata.Add("culture", value.ToString());
        
        /// <summary>
        /// Passing null or an unknown name to GetCultureInfo throws, so a call without a "culture"
        /// entry fails here.
        /// </summary>
        public static CultureInfo GetCulture(this Metadata metadata) => CultureInfo.GetCultureInfo(metadata.SingleOrDefault(x => x.Key == "culture")?.Value);
    }
}
