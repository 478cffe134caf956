/*
 * Stores and reads a text value, a version and a culture in gRPC call metadata under the keys
 * "eye", "eye-version" and "eye-culture", with each Set paired with a Get for the same key. Also
 * wraps a gRPC stream reader as an observable. The getters take the first entry with a given key,
 * so a repeated Set adds a second entry that Get ignores.
 */
using System;
using System.Linq;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class GrpcExtensions
{
    public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new ObservableSource<T>(reader);
    }

    public static string GetText(this Metadata metadata)
    {
        return metadata.FirstOrDefault(x => x.Key == "eye")?.Value;
    }
        
    public static Version GetVersion(this Metadata metadata)
    {
        var text = metadata.FirstOrDefault(x => x.Key == "eye-version")?.Value;
        // A missing header gives null text, which TryParse rejects, so the caller gets version 0.0
        // instead of an exception.
        if (!Version.TryParse(text, out var version)) {
            return new Version();
        }

        return version;
    }

    public static void SetText(this Metadata metadata, string value)
    {
        metadata.Add("eye", value);
    }

    public static void SetVersion(this Metadata metadata, Version version)
    {
        metadata.Add("eye-version", version.ToString());
    }
        
    public static void SetCulture(this Metadata metadata, System.Globalization.CultureInfo culture)
    {
        metadata.Add("eye-culture", culture.ToString());
    }

    public static System.Globalization.CultureInfo GetCulture(this Metadata metadata)
    {
        var cultureText = metadata.FirstOrDefault(x => x.Key == "eye-culture")?.Value;
        try
        {
            // DefaultThreadCurrentCulture is null unless the process set it, so both fallback
            // paths may return null.
            if (string.IsNullOrEmpty(cultureText))
            {
                return System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            }

            return new System.Globalization.CultureInfo(cultureText);
        }
        catch (Exception e)
        {
            Console.WriteLine($"Failed to parse CultureInfo for {cultureText}: {e.Message}");
            return System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
        }
    }
}

public partial class ObservableSource<T> : IObservable<T>
{
}

public partial class DisposableHandle<T> : IDisposable
{
}
