/*
 * Extension methods read and write gRPC metadata headers, keeping the locale under one string key
 * and the client version under another. Each Set method has a Get counterpart that reads the same
 * key, so a key name changed on one side must change on the other. GetCulture falls back to the
 * invariant culture when the locale header is null or empty.
 */
using System;
using System.Globalization;
using Google.Protobuf;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> streamReader)
    {
        return new StreamObservable<T>();
    }

    public static string GetText(this Metadata headers)
    {
        return headers.GetString("locale");
    }

    public static Version GetVersion(this Metadata headers)
    {
        return headers.GetVersion("clientVersion");
    }

    public static void SetText(this Metadata headers, string locale)
    {
        headers.SetString("locale", locale);
    }

    public static void SetVersion(this Metadata headers, Version version)
    {
        // Version.ToString() leaves out unset parts, so new Version(1,2,3) is written as 1.2.3.
        headers.SetValue("clientVersion", version.ToString());
    }

    public static void SetCulture(this Metadata headers, CultureInfo culture)
    {
        // CultureInfo.ToString() gives the culture name, such as en-US. The invariant culture
        // gives an empty string, which GetCulture reads back as invariant.
        headers.SetString("locale", culture.ToString());
    }

    public static CultureInfo GetCulture(this Metadata headers)
    {
        var locale = headers.GetString("locale");
        // GetCultureInfo throws CultureNotFoundException when the header holds text that is not a
        // known culture name.
        return string.IsNullOrEmpty(locale) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(locale);
    }
}

public partial class StreamObservable<T> : IObservable<T>
{
}

public partial class DisposableHandle<T> : IDisposable
{
}
