/*
 * Adapts a gRPC stream reader into an IObservable, and reads and writes the client-version and
 * language entries of gRPC Metadata. Each getter repeats its setter's key string, so the two
 * constants must stay identical for values to round-trip.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class Extensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> source)
    {
        // Nothing is read until Subscribe is called. Each subscription then starts its own
        // background loop and returns at once with a disposable that cancels that loop's token.
        return new AnonymousObservable<T>(observer =>
        {
            var cancellation = new CancellationTokenSource();
            Task.Run(async () =>
            {
                try
                {
                    while (await source.MoveNext(cancellation.Token))
                    {
                        observer.OnNext(source.Current);
                    }
                    
                    observer.OnCompleted();
                }
                catch (Exception e)
                {
                    // Any exception thrown in the loop, whether by MoveNext or by the observer's
                    // callbacks, ends reading and goes to OnError rather than to the subscriber's
                    // caller.
                    observer.OnError(e);
                }
            });
            return new AnonymousDisposable<CancellationTokenSource>(x => x.Cancel(), cancellation);
        });
    }
    
    public static string GetClientVersionHeader(this Metadata metadata)
    {
        const string metadataEntryName = "ClientVersion";
        return metadata.GetValue(metadataEntryName);
    }
    
    public static Version GetClientVersion(this Metadata metadata)
    {
        // A missing or unparsable header gives Version 0.0 rather than an error. For example,
        // "1.2" parses to 1.2, and "abc" yields 0.0.
        return Version.TryParse(metadata.GetClientVersionHeader(), out var clientVersion) ? clientVersion : new Version(); 
    }

    public static void SetClientVersion(this Metadata metadata, string clientVersion)
    {
        const string metadataEntryName = "ClientVersion";

        metadata.Add(metadataEntryName, clientVersion.GuardNotNull(nameof(clientVersion)));
    }

    public static void SetClientVersion(this Metadata metadata, Version clientVersion)
    {
        metadata.SetClientVersion(clientVersion.GuardNotNull(nameof(clientVersion)).ToString());
    }
        
    public static void SetLanguage(this Metadata metadata, CultureInfo lang)
    {
        const string metadataKey = "lang";

        metadata.Add(metadataKey, lang.GuardNotNull(nameof(lang)).Map(x => x.TwoLetterISOLanguageName).GuardNotEmpty(nameof(lang)));
    }

    public static CultureInfo GetLanguage(this Metadata metadata)
    {
        const string metadataKey = "lang";

        var cultureTwoLetterCode = metadata.GetValue(metadataKey);
        if (string.IsNullOrEmpty(cultureTwoLetterCode))
        {
            return CultureInfo.InvariantCulture;
        }

        // Only the two-letter language is stored, so a culture such as en-US comes back as the
        // neutral en. An unknown code makes GetCultureInfo throw CultureNotFoundException.
        var culture = CultureInfo.GetCultureInfo(cultureTwoLetterCode);
        return culture;
    }
}
