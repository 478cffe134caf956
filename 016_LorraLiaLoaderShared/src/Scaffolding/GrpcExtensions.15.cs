/*
 * Bridges gRPC to Rx and reads or writes two entries in call metadata. ToObservable feeds a server
 * stream into an IObservable by pumping it into a Subject from a background async loop. The other
 * methods store and fetch a version string and a culture name under keys from
 * EyePackageMetadataNames. The string and Version accessors share one key, so a value set with
 * SetVersion can be read back with GetString or GetVersion.
 */
using System;
using System.Globalization;
using System.Reactive.Subjects;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(
        this IAsyncStreamReader<T> reader)
    {
        // A plain Subject does not replay, so items that arrive before anyone subscribes are lost;
        // subscribe right after the call.
        var subject = new Subject<T>();
        // Reading starts here, before the subject is returned, and is not awaited, so it keeps
        // running while the caller subscribes.
        ReadNextAsync();

        async void ReadNextAsync()
        {
            try
            {
                // ConfigureAwait(false) lets continuations resume on any thread, so observers may
                // be called off the caller's context.
                while (await reader.MoveNext().ConfigureAwait(false))
                {
                    subject.OnNext(reader.Current);
                }
                subject.OnCompleted();
            }
            catch (Exception ex)
            {
                subject.OnError(ex);
            }
        }

        return subject;
    }

    public static string GetString(this Metadata metadata)
    {
        // Returns null when the key is absent, because the ?. short-circuits on a missing entry.
        return (string) metadata.Get(EyePackageMetadataNames.WrapperVersionKey)?.Value;
    }
    
    public static Version GetVersion(this Metadata metadata)
    {
        // A missing key becomes new Version(null), which throws ArgumentNullException; "1.2.3"
        // parses to major 1, minor 2, build 3.
        return new Version((string) metadata.Get(EyePackageMetadataNames.WrapperVersionKey)?.Value);
    }

    public static void SetString(this Metadata metadata, string version)
    {
        metadata.Add(EyePackageMetadataNames.WrapperVersionKey, version);
    }
    
    public static void SetVersion(this Metadata metadata, Version version)
    {
        metadata.Add(EyePackageMetadataNames.WrapperVersionKey, version.ToString());
    }

    public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
    {
        metadata.Add(EyePackageMetadataNames.CultureInfo, cultureInfo.Name);
    }
    
    public static CultureInfo GetCulture(this Metadata metadata)
    {
        var culture = (string) metadata.Get(EyePackageMetadataNames.CultureInfo)?.Value;
        // A missing or blank entry falls back to the current thread's culture; "de-DE" becomes
        // that culture.
        return !string.IsNullOrWhiteSpace(culture) ? new CultureInfo(culture) : CultureInfo.CurrentCulture;
    }
}

public partial class ObservableStream<T> : IObservable<T>
{
}

public partial class StreamSubscription<T> : IDisposable
{
}
