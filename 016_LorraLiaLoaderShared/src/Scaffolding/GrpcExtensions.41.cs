/*
 * Extension methods that read and write gRPC call metadata headers (auth token, on-behalf-of, API
 * version and culture), and that expose a gRPC async stream reader as an IObservable. AsObservable
 * wraps the reader in ObservableStream. Its Subscribe hands the reader and observer to a
 * StreamSubscription, which owns a cancellation source and a task and tears both down in Dispose.
 * SetVersion writes through SetStringValue. SetCulture stores the two-letter language that
 * GetCulture later turns back into a CultureInfo.
 */
using System;
using System.Globalization;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class GrpcExtensions
    {
        [NotNull]
        public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> reader)
        {
            // Passes default(CancellationToken), which can never be cancelled. The only cancel
            // shown is the subscription's own source in Dispose.
            return new ObservableStream<T>(reader, default(CancellationToken));
        }
        
        public static string GetOptionalValue(this Metadata metadata)
        {
            // Null metadata yields null instead of throwing.
            if (metadata == null)
            {
                return null;
            }

            return metadata.GetValue(Constants.HeaderNames.AuthToken);
        }

        public static string GetRequiredValue(this Metadata metadata)
        {
            // Unlike GetOptionalValue, there is no null check here, so callers must pass metadata.
            return metadata.GetValue(Constants.HeaderNames.OnBehalfOf);
        }
        
        public static void SetVersion(this Metadata metadata, Version apiVersion)
        {
            // A null version adds no header. Otherwise Version.ToString is used, e.g. new
            // Version(1, 2, 3) becomes "1.2.3".
            if (apiVersion == null)
            {
                return;
            }

            metadata.SetStringValue(apiVersion.ToString());
        }
 
        public static void SetStringValue(this Metadata metadata, string apiVersion)
        {
            // Null or empty text adds nothing, so an empty ApiVersion header is never written.
            if (string.IsNullOrEmpty(apiVersion))
            {
                return;
            }

            metadata.Add(Constants.HeaderNames.ApiVersion, apiVersion);
        }
        
        public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                return;
            }

            // Only the two-letter language is stored: en-US is written as "en", so the region is
            // lost.
            metadata.Add(Constants.HeaderNames.CultureInfo, cultureInfo.TwoLetterISOLanguageName);
        }
        
        [NotNull]
        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var cultureName = metadata.GetValue(Constants.HeaderNames.CultureInfo);
            // A present header yields a neutral culture: "en" gives CultureInfo("en"), not the
            // sender's en-US. A missing or empty header falls back to the current UI culture.
            return !string.IsNullOrEmpty(cultureName) ? new CultureInfo(cultureName) : CultureInfo.CurrentUICulture;
        }
    }

    public partial class ObservableStream<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> reader;
        private readonly CancellationToken token;
        /// <summary>
        /// Stays 0 until the first Subscribe and is then set to 1. It is never reset here, so the
        /// wrapped reader is handed out at most once.
        /// </summary>
        private int subscribed;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // Interlocked.Exchange sets the flag and returns the old value atomically, so of two
            // concurrent callers exactly one sees 0 and the other throws.
            if (Interlocked.Exchange(ref subscribed, 1) != 0)
            {
                throw new InvalidOperationException($"This Observable is already subscribed to");
            }

            return new StreamSubscription<T>(reader, observer, token);
        }
    }
    
    public partial class StreamSubscription<T> : IDisposable
    {
        private readonly Task task;
        private bool isDisposed;
        private readonly CancellationTokenSource cts;

        public void Dispose()
        {
            // Skips Cancel when disposal is already flagged or cancellation was already requested.
            if (!isDisposed && !cts.IsCancellationRequested)
            {
                cts.Cancel();
            }
            
            cts.Dispose();
            
            // Task.Dispose throws for a task that has not finished, so the task is disposed only
            // once it is in a final state. A task that is still running is left alone.
            if (task.IsCanceled || task.IsCompleted || task.IsFaulted)
            {
                task.Dispose();
            }
        }
    }
}
