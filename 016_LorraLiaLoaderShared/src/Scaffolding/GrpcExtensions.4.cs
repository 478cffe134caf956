using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcMetadataExtensions
    {
        /// <summary>
        /// Pushes each streamed item into a replaying subject from a dedicated background thread.
        /// Items arriving before anyone subscribes are replayed, and a failing MoveNext is passed
        /// to OnError.
        /// </summary>
        public static IObservable<T> ReadAllAsObservable<T>(this IAsyncStreamReader<T> asyncStreamReader)
        {
            var result = new ReplaySubject<T>();
            
            // The async lambda becomes an async void delegate, so the thread only runs up to the
            // first await; exceptions are caught and passed to subscribers.
            var thread = new Thread(async () =>
            {
                try
                {
                    while (await asyncStreamReader.MoveNext())
                    {
                        result.OnNext(asyncStreamReader.Current);
                    }

                    result.OnCompleted();
                }
                catch (Exception ex)
                {
                    result.OnError(ex);
                }
            }) {IsBackground = true, Name = $"StreamReader:{asyncStreamReader.GetType().GenericTypeArguments.First()}:{asyncStreamReader.GetHashCode()}"};
            thread.Start();
            
            return result;
        }

        public static string GetStringValue(this Metadata metadata)
        {
            // Reads the username header despite the generic name; returns null when the header is
            // absent.
            var entry = metadata.Get(Constants.UsernameHeader);
            return entry?.Value;
        }

        public static Version GetVersion(this Metadata metadata)
        {
            // Throws if the client version header is missing, or if its value is not a parsable
            // version.
            var entry = metadata.Get(Constants.ClientVersion);
            return Version.Parse(entry.Value);
        }

        /// <summary>
        /// Adds rather than replaces, so calling twice leaves two username entries.
        /// </summary>
        public static void SetStringValue(this Metadata metadata, string login)
        {
            metadata.Add(Constants.UsernameHeader, login);
        }
        
        public static void SetVersion(this Metadata metadata, Version version)
        {
            metadata.Add(Constants.ClientVersion, version.ToString());
        }
        
        public static void SetCulture(this Metadata metadata, CultureInfo culture)
        {
            metadata.Add(Constants.Culture, culture.ToString());
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var culture = metadata.Get(Constants.Culture);
            // Returns null when no culture header was sent; an unknown culture name throws.
            return culture != null ? new CultureInfo(culture.Value) : default;
        }
    }

    public partial class ObservableStream<T> : IObservable<T>
    {
    }

    public partial class DisposableResource<T> : IDisposable
    {
    }
}
