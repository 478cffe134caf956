/*
 * Extension helpers adapt a gRPC response stream to IObservable and read or write three named
 * metadata entries: session token, version and culture. Each getter uses the same key string as
 * its matching setter, so a value written by one side is read back by the paired getter. The
 * culture is turned into text before it is stored and rebuilt from that text when read.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using Grpc.Core;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return reader
           .ReadAllAsync()
           .ToObservableFromAsync();
    }

    public static string GetMetadataString(this Metadata metadata)
    {
        return metadata.GetString("LorraLia.SessionToken");
    }

    public static Version GetMetadataVersion(this Metadata metadata)
    {
        return metadata.GetValue<Version>("LorraLia.Version");
    }

    public static void SetMetadataString(this Metadata metadata, string sessionToken)
    {
        metadata.SetValue("LorraLia.SessionToken", sessionToken);
    }
    
    public static void SetMetadataVersion(this Metadata metadata, Version version)
    {
        metadata.SetValue("LorraLia.Version", version);
    }

    public static void SetMetadataCulture(this Metadata metadata, CultureInfo culture)
    {
        // The culture is stored as its name, and the getter rebuilds it with new CultureInfo, so a
        // missing or unrecognised name makes the getter throw.
        metadata.SetValue("LorraLia.Culture", culture.ToString());
    }
    public static CultureInfo GetMetadataCulture(this Metadata metadata)
    {
        return new CultureInfo(metadata.GetString("LorraLia.Culture"));
    }
}
