/*
 * Reads and writes gRPC call metadata entries through GetValue and SetValue extensions, each under
 * a key from Constants, and wraps a stream reader as an observable. A version is split over four
 * keys and a culture travels by name. The setters must run on the metadata a getter later reads,
 * or the getter finds no value for that key.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using Grpc.Core;
using TordaLor.Utility;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new StreamObservable<T>(reader);
    }

    public static string GetString(this Metadata metadata)
    {
        // Reads four entries and returns the tuple's ToString, formatted as "(a, b, c, d)".
        // SetString writes only the first of these four keys.
        var value = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.vzedccekvv);
        var secondValue = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.spirwhvcmp);
        var culture = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.xgjhhndbjp);
        var fourthValue = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.vwxyvkyahp);
        return (value, secondValue, culture, fourthValue).ToString();
    }
    
    public static Version GetVersion(this Metadata metadata)
    {
        var major = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.qxsslszugp, defaultValue: 0);
        var minor = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.aqefpbagcn, defaultValue: 0);
        var build = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.pdoycpewol, defaultValue: 0);
        var revision = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.aydkdhshum, defaultValue: 0);
        // Version reports -1 for an unset build or revision, and SetVersion stores that -1. The <
        // 0 checks then rebuild the same shape, so a two-part 1.2 comes back as 1.2 rather than
        // 1.2.0.0.
        return build < 0 ? new Version(major, minor) : revision < 0 ? new Version(major, minor, build) : new Version(major, minor, build, revision);
    }
    
    public static void SetString(this Metadata metadata, string value)
    {
        metadata.SetValue(LorraLia.Loader.Shared.Api.Constants.vzedccekvv, value);
    }

    public static void SetVersion(this Metadata metadata, Version value)
    {
        metadata.SetValue(LorraLia.Loader.Shared.Api.Constants.qxsslszugp, value.Major);
        metadata.SetValue(LorraLia.Loader.Shared.Api.Constants.aqefpbagcn, value.Minor);
        metadata.SetValue(LorraLia.Loader.Shared.Api.Constants.pdoycpewol, value.Build);
        metadata.SetValue(LorraLia.Loader.Shared.Api.Constants.aydkdhshum, value.Revision);
    }
    
    public static void SetCulture(this Metadata metadata, System.Globalization.CultureInfo value)
    {
        metadata.SetValue(LorraLia.Loader.Shared.Api.Constants.xgjhhndbjp, value.Name);
    }

    public static System.Globalization.CultureInfo GetCulture(this Metadata metadata)
    {
        var cultureName = metadata.GetValue(LorraLia.Loader.Shared.Api.Constants.xgjhhndbjp);
        // An absent or empty name falls back to the current thread's culture. A name the runtime
        // does not recognise makes the CultureInfo constructor throw.
        return string.IsNullOrEmpty(cultureName) ? Thread.CurrentThread.CurrentCulture : new System.Globalization.CultureInfo(cultureName);
    }
}

public partial class StreamObservable<T> : IObservable<T>
{
}

public partial class StreamSubscription<T> : IDisposable
{
}
