/*
 * Extension helpers for gRPC Metadata headers and for stream reading. Getters and setters are
 * paired on HeaderKnownNames constants: the version header goes out through Version.ToString and
 * comes back through Version.Parse, and the culture header goes out as CultureInfo.Name and comes
 * back through CultureInfo.GetCultureInfo. ToObservable wraps an IAsyncStreamReader in an
 * AsyncStreamObservable. That class's constructor is internal, so other assemblies have to create
 * one through this extension.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using Grpc.Core;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Scaffolding;

public static partial class MetadataExtensions
{
    [MustUseReturnValue]
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new AsyncStreamObservable<T>(reader);
    }
    
    public static string GetStringValue(this Metadata metadata)
    {
        return metadata.GetValue(HeaderKnownNames.ApplicationInstanceId);
    }
    
    public static Version? GetVersionValue(this Metadata metadata)
    {
        var version = metadata.GetValue(HeaderKnownNames.ApplicationVersion);
        // A missing or blank header gives null, but a present malformed value still makes
        // Version.Parse throw.
        if (string.IsNullOrWhiteSpace(version))
        {
            return null;
        }

        return Version.Parse(version);
    }

    public static void SetStringValue(this Metadata metadata, string value)
    {
        metadata.Set(HeaderKnownNames.ApplicationVersion, value);
    }

    public static void SetVersionValue(this Metadata metadata, Version value)
    {
        metadata.Set(HeaderKnownNames.ApplicationVersion, value.ToString());
    }
    
    public static void SetCultureValue(this Metadata metadata, CultureInfo value)
    {
        // The culture name, for example "en-US", is what GetCultureValue passes back to
        // GetCultureInfo.
        metadata.Set(HeaderKnownNames.ClientCultureHeader, value.Name);
    }
    
    public static CultureInfo GetCultureValue(this Metadata metadata)
    {
        return CultureInfo.GetCultureInfo(metadata.GetValue(HeaderKnownNames.ClientCultureHeader) ?? string.Empty);
    }
}

public partial class AsyncStreamObservable<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> reader;

    internal AsyncStreamObservable(IAsyncStreamReader<T> reader)
    {
        this.reader = reader;
    }
}

public partial class StreamDisposable<T> : IDisposable
{
}
