/*
 * Stores one string per gRPC metadata object under Constants.TokenHeader, written as Base64 of its
 * UTF-8 bytes and decoded the same way on read. The version and culture helpers only convert to
 * and from that string, so a getter must read the header its matching setter wrote. ToObservable
 * wraps a stream reader in ObservableStream.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader) => new ObservableStream<T>(reader);

    public static string GetValue(this Metadata metadata)
    {
        // If no entry has this key, Get yields null and reading Value on the next line throws.
        var base64Entry = metadata.Get(Constants.TokenHeader);
        return Encoding.UTF8.GetString(Convert.FromBase64String(base64Entry.Value));
    }
    
    public static Version GetVersion(this Metadata metadata)
    {
        var stringValue = metadata.GetValue();
        return Version.Parse(stringValue);
    }

    public static void SetValue(this Metadata metadata, string value)
    {
        var bytes = Encoding.UTF8.GetBytes(value);
        // Add appends rather than replaces, so calling any setter twice on one Metadata leaves two
        // entries under the same key.
        metadata.Add(Constants.TokenHeader, Convert.ToBase64String(bytes));
    }
    
    public static void SetVersion(this Metadata metadata, Version version)
    {
        var stringValue = version.ToString();
        metadata.SetValue(stringValue);
    }

    public static void SetCulture(this Metadata metadata, CultureInfo culture)
    {
        metadata.SetValue(culture.ToString());
    }

    public static CultureInfo GetCulture(this Metadata metadata)
    {
        var stringValue = metadata.GetValue();
        // Matches on the culture's ToString name, such as "en-US"; a name matching no known
        // culture gives null instead of throwing.
        var cultureName = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x => x.ToString() == stringValue);
        return cultureName;
    }
}
