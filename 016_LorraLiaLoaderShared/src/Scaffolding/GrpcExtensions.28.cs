/*
 * Gives gRPC Metadata helpers that read and write single entries under the fixed keys "value",
 * "version" and "culture", and adapts an async stream reader into an IObservable. Every setter
 * goes through Replace, which first removes every entry with the key and then adds the new one, so
 * each key holds at most one entry. A null value leaves the key absent. Each Subscribe call starts
 * its own background read loop over the shared reader. Disposing the returned handle cancels that
 * loop's token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class MetadataExtensions
    {
        // Reads from the given response stream until end of stream.
        public static IObservable<T> StreamToObservable<T>(this IAsyncStreamReader<T> streamReader)
        {
            return new ObservableSource<T>(streamReader);
        }

        public static string GetStringValue(this Metadata metadata)
        {
            // Takes the first "value" entry; when there is none, the null-conditional gives null.
            return metadata.FirstOrDefault(x => x.Key == "value")?.Value;
        }

        public static Version GetVersionValue(this Metadata metadata)
        {
            var value = metadata.FirstOrDefault(x => x.Key == "version")?.Value;
            // Version.TryParse fails on null or malformed text, so a missing or bad entry yields
            // null instead of throwing.
            return Version.TryParse(value, out var version) ? version : null;
        }
        
        public static void SetStringValue(this Metadata metadata, string key)
        {
            Replace(metadata, "value", key);
        }
        
        public static void SetVersionValue(this Metadata metadata, Version key)
        {
            Replace(metadata, "version", key?.ToString());
        }

        public static void SetCulture(this Metadata metadata, CultureInfo key)
        {
            Replace(metadata, "culture", key?.Name);
        }
        
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var value = metadata.FirstOrDefault(x => x.Key == "culture")?.Value;
            // A missing entry gives null, but a name that GetCultureInfo does not recognise
            // throws.
            return value == null ? null : CultureInfo.GetCultureInfo(value);
        }

        private static void Replace(Metadata metadata, string key, string value)
        {
            // ToList copies the matches first, so removing them does not change the collection
            // while it is being enumerated.
            foreach (var entry in metadata.Where(x => x.Key == key).ToList())
            {
                metadata.Remove(entry);
            }

            // For example, SetVersionValue(null) removes any "version" entry and adds nothing.
            if (value != null)
            {
                metadata.Add(key, value);
            }
        }
    }

    public class ObservableSource<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> streamReader;

        public ObservableSource(IAsyncStreamReader<T> streamReader)
        {
            this.streamReader = streamReader;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            // The loop runs on its own task per subscription, so two subscribers would each pull
            // items from the same reader.
            Task.Factory.StartNew(() => ReadUntilFinished(observer, cts.Token), cts.Token);
            return new DisposableHandle<T>(() =>
            {
                // The token is checked only between reads, so the loop stops before its next
                // MoveNext and then still calls OnCompleted.
                cts.Cancel();
            });
        }

        private async Task ReadUntilFinished(IObserver<T> observer, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // A false result marks the end of the stream and ends the loop normally.
                    var hasValue = await streamReader.MoveNext();
                    if (!hasValue)
                    {
                        break;
                    }

                    var current = streamReader.Current;
                    observer.OnNext(current);
                }
                catch (Exception e)
                {
                    // An exception from reading, or from the observer's own OnNext, is reported
                    // here and ends the loop without OnCompleted.
                    observer.OnError(e);
                    return;
                }
            }

            // This is reached both at the end of the stream and after cancellation.
            observer.OnCompleted();
        }
    }
    
    public class DisposableHandle<T> : IDisposable
    {
        private readonly Action cleanup;

        public DisposableHandle(Action cleanup)
        {
            this.cleanup = cleanup;
        }

        /// <summary>
        /// Runs the stored action on each call, with nothing tracking earlier calls.
        /// </summary>
        public void Dispose()
        {
            cleanup();
        }
    }
}
