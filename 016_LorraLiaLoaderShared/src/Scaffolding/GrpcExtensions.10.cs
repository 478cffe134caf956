/*
 * Extension helpers that turn a gRPC response stream into an IObservable, and that read or write
 * three string entries in gRPC call metadata: client version text, server version and culture.
 * Each setter adds a new entry. Each getter returns the value of the first entry with a matching
 * key, or null when there is none, so writing the same key twice leaves the earlier value in
 * effect.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using Grpc.Core;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    private const string ClientVersionKey = "client-version";
    private const string ServerVersionKey = "server-version";
    private const string CultureKey = "culture";

    /// <summary>
    /// Each subscription runs the loop until MoveNext returns false. Cancellation is checked only
    /// after the next item has arrived, and OnCompleted is sent both when the stream ends and when
    /// the loop breaks on cancellation.
    /// </summary>
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> stream)
    {
        return Observable
            .Create<T>(
                async (observableCallback, token) =>
                {
                    while (await stream.MoveNext())
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        observableCallback.OnNext(stream.Current);
                    }

                    observableCallback.OnCompleted();
                });
    }

    [CanBeNull]
    public static string GetText([NotNull] this Metadata This)
    {
        return This.FirstOrDefault(x => x.Key == ClientVersionKey)?.Value;
    }

    [CanBeNull]
    public static Version GetVersion([NotNull] this Metadata This)
    {
        var versionText = This.FirstOrDefault(x => x.Key == ServerVersionKey)?.Value;
        if (versionText == null)
        {
            return null;
        }

        // Version.Parse needs at least major and minor parts, so text like "1" throws. Text
        // written by SetVersion, such as "1.2.3", parses back to the same Version.
        return Version.Parse(versionText);
    }

    public static void SetText([NotNull] this Metadata This, [NotNull] string value)
    {
        This.Add(ClientVersionKey, value);
    }

    public static void SetVersion([NotNull] this Metadata This, [NotNull] Version value)
    {
        This.Add(ServerVersionKey, value.ToString());
    }

    public static void SetCulture([NotNull] this Metadata This, [NotNull] CultureInfo value)
    {
        // Only the two-letter language code is written, so en-US travels as "en" and GetCulture
        // rebuilds the neutral culture from it.
        This.Add(CultureKey, value.TwoLetterISOLanguageName);
    }

    [CanBeNull]
    public static CultureInfo GetCulture([NotNull] this Metadata This)
    {
        var cultureName = This.FirstOrDefault(x => x.Key == CultureKey)?.Value;
        if (cultureName == null)
        {
            return null;
        }

        return CultureInfo.GetCultureInfoByIetfLanguageTag(cultureName);
    }
}
