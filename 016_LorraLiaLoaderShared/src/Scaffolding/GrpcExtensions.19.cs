/*
 * Reads and writes gRPC call metadata entries: free text under "text", a culture name under
 * "culture", and a Version split across "version-0" to "version-3". Each Set call pairs with the
 * matching Get on the receiving side. Each getter takes the first entry with its key, so if a
 * value is set twice, reads return the earlier one. It also wraps a stream reader as an
 * observable.
 */
namespace LorraLia.Loader.Shared.Scaffolding;

using System;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using Grpc.Core;

public static class GrpcExtensions
{
    public static IObservable<T> AsObservable<T>(
        [NotNull] this IAsyncStreamReader<T> reader)
    {
        var observable = new StreamObservable<T>(reader);
        return observable;
    }
    
    public static string GetText([NotNull] this Metadata metadata)
    {
        // A missing entry reads as an empty string, never null.
        return metadata.Where(x => x.Key == "text").Select(x => x.Value).FirstOrDefault() ?? string.Empty;
    }
    
    public static Version GetVersion([NotNull] this Metadata metadata)
    {
        // Any missing or non-numeric part gives null, so a Version written with fewer than four
        // components (Build or Revision of -1) reads back as null, because "-1" fails no parse but
        // negative parts are rejected here, as Version would throw on them.
        return int.TryParse(GetVersionPart(metadata, 0), out var major) && int.TryParse(GetVersionPart(metadata, 1), out var minor) && int.TryParse(GetVersionPart(metadata, 2), out var build) && int.TryParse(GetVersionPart(metadata, 3), out var revision) && major >= 0 && minor >= 0 && build >= 0 && revision >= 0 ? new Version(major, minor, build, revision) : null;
    }
    
    public static void SetText([NotNull] this Metadata metadata, string text)
    {
        metadata.Add("text", text);
    }
    
    public static void SetVersion([NotNull] this Metadata metadata, [NotNull]Version version)
    {
        SetVersionPart(metadata, 0, version.Major.ToString());
        SetVersionPart(metadata, 1, version.Minor.ToString());
        SetVersionPart(metadata, 2, version.Build.ToString());
        SetVersionPart(metadata, 3, version.Revision.ToString());
    }
    
    public static void SetCulture([NotNull] this Metadata metadata, [NotNull]CultureInfo culture)
    {
        metadata.Add("culture", culture.Name);
    }
    
    public static CultureInfo GetCulture([NotNull] this Metadata metadata)
    {
        var text = metadata.Where(x => x.Key == "culture").Select(x => x.Value).FirstOrDefault();
        try
        {
            // A missing key becomes the empty name, which resolves to the invariant culture. An
            // unknown name throws CultureNotFoundException, which is caught below, so the result
            // is never null.
            return CultureInfo.GetCultureInfo(text ?? string.Empty);
        }
        catch (CultureNotFoundException)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    private static string GetVersionPart(Metadata metadata, int index)
    {
        // Indexes 0 to 3 hold Major, Minor, Build and Revision, in the order SetVersion writes
        // them.
        var key = $"version-{index}";
        return metadata.Where(x => x.Key == key).Select(x => x.Value).FirstOrDefault();
    }

    private static void SetVersionPart(Metadata metadata, int index, string value)
    {
        metadata.Add($"version-{index}", value);
    }
}
