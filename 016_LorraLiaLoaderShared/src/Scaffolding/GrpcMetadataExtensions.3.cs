/*
 * Reads and writes single values in gRPC call metadata: the string, client version and UI culture
 * each have a setter and a getter on the same MetadataKeys entry, and the setters skip blank
 * values through AddIfNotNull. The getters take every entry under the key, pass their values
 * through EnsureSingleOrDefault and, for version and culture, GuardNotNull before parsing.
 */
using System;
using System.Globalization;
using System.Linq;
using Grpc.Core;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcMetadataExtensions {
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader) {
        return new AsyncStreamObservable<T>(streamReader);
    }

    public static string GetMetadataString(this Metadata metadata)
    {
        return metadata.GetAll(MetadataKeys.Key.UserIp).EmptyIfNull().Select(x => x.Value).EnsureSingleOrDefault();
    }

    public static Version GetMetadataVersion(this Metadata metadata)
    {
        // new Version throws on text that is not two to four dot-separated numbers, e.g. "1.4.2"
        // parses but "1.x" does not.
        return new Version(metadata.GetAll(MetadataKeys.Key.ClientVersion).EmptyIfNull().Select(x => x.Value).EnsureSingleOrDefault().GuardNotNull(() => "ClientVersion can't be null"));
    }

    public static void SetMetadataVersion(this Metadata metadata, Version version)
    {
        AddIfNotNull(metadata, MetadataKeys.Key.ClientVersion, version.ToString());
    }

    public static void SetMetadataString(this Metadata metadata, string userMachineName)
    {
        AddIfNotNull(metadata, MetadataKeys.Key.UserIp, userMachineName);
    }

    private static void AddIfNotNull(this Metadata metadata, string key, string value)
    {
        if (value.IsBlank())
        {
            return;
        }
            
        metadata.Add(key, value);
    }

    public static void SetMetadataCulture(this Metadata metadata, CultureInfo version)
    {
        AddIfNotNull(metadata, MetadataKeys.Key.UiCulture, version.Name);
    }

    public static CultureInfo GetMetadataCulture(this Metadata metadata)
    {
        var cultureInfoString = metadata.GetAll(MetadataKeys.Key.UiCulture).EmptyIfNull().Select(x => x.Value).EnsureSingleOrDefault().GuardNotNull(() => "UiCulture can't be null");
        // The CultureInfo constructor throws CultureNotFoundException when the name is not a known
        // culture.
        return new CultureInfo(cultureInfoString);
    }
}
