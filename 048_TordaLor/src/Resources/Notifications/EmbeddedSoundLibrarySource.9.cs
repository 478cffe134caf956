/*
 * Exposes audio files embedded as manifest resources in the executing assembly as a sound library.
 * The constructor scans the resource names once, keeps those with a supported audio extension and
 * publishes their short names. TryToLoadSourceByName serves bytes from a cache whose keys ignore
 * case. On a miss it calls TryReadSourceBytes under a lock; that method matches namespace-prefixed
 * candidate names against the resource list, ignoring case, and reads the whole matching stream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.IO;
using TordaLor.Audio.Native;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : AbstractSoundLibrarySource, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once when the type is loaded; the constructor and every lookup search this array
    /// instead of querying the assembly again.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceNamesCollection;
    /// <summary>
    /// Keys compare ignoring case, so "alert" and "Alert" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> audioResourceCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        var scanNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        Log.Debug(() =>$"Resource names:{ResourceNames.DumpToString()}");
        var extensions = SoundLibraryExtensions.ToHashSet();
        // Each resource name is mapped to a short name by stripping the namespace and extension,
        // e.g. "TordaLor.Resources.Notifications.Alert.wav" becomes "Alert". Only names with a
        // supported audio extension are kept.
        var sourceNames = ResourceNames
            .Select(x => new ResourceNameMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(scanNamespace + ".", string.Empty))))
            .Where(mapping => extensions.Any(extension => string.Equals(extension, Path.GetExtension(mapping.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(mapping => mapping.SourceName)
            .ToArray();
        // Only the read-only wrapper holds the inner collection, so the published name list does
        // not change after construction.
        sourceNamesCollection = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        Log.Debug(() =>$"[{scanNamespace}] Source names:{sourceNames.DumpToString()}");
    }

    public override bool TryToLoadSourceByName(string sourceName, out byte[] source)
    {
        Log.Debug(() =>$"Gettings embedded audio resource, name: {sourceName} from {audioResourceCache.Count} cached items");
        // A cache hit returns without taking the lock; only misses reach the locked load below.
        if (audioResourceCache.TryGetValue(sourceName, out source))
        {
            Log.Debug(() =>$"Found audio resource in cache: {sourceName}");
            return true;
        }

        Log.Debug(() =>$"Loading audio resource {sourceName} by name");
        lock (audioResourceCache)
        {
            // A failed or null read is not cached, so later calls for the same name try the
            // assembly again.
            if (!TryReadSourceBytes(sourceName, out var result) || result == default)
            {
                Log.Warn(() =>$"No audio resource by name {sourceName}");
                source = null;
                return false;
            }

            Log.Debug(() =>$"Successfully loaded audio resource {sourceName} by name");
            audioResourceCache[sourceName] = result;
            source = result;
            return true;
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNamesCollection;

    private bool TryReadSourceBytes(string sourceName, out byte[] bytes)
    {
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate gets the namespace prefix; for example, "Alert.wav" becomes
        // "TordaLor.Resources.Notifications.Alert.wav".
        var names = GetResourceNameCandidates(sourceName)
            .Select(candidate => $"{resourceNamespace}.{candidate}")
            .ToArray();
        Log.Debug(() =>$"Found resources in assembly:{names.DumpToString()}..");
        string resourceName = null;
        // The break leaves only the inner loop, so the scan continues over all resources and the
        // last one that matches any candidate is chosen.
        foreach (var resource in ResourceNames)
        {
            foreach (var candidate in names)
            {
                if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (resource != candidate)
                {
                    Log.Debug(() =>$"Resource {resource} differs in case from requested name {candidate}");
                }

                resourceName = resource;
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug(() =>$"Resource {sourceName} not found");
            bytes = null;
            return false;
        }

        Log.Debug(() =>$"Loading resource {resourceName}..");
        using var stream = assembly.GetManifestResourceStream(resourceName);

        // The name came from the resource list, but a null stream still has to be handled because
        // GetManifestResourceStream returns null for an unknown name.
        if (stream == null)
        {
            var all = assembly.GetManifestResourceNames();
            Log.Debug(() =>$"No resource {resourceName} in assembly:{all.DumpToString()}");
            bytes = null;
            return false;
        }

        // The buffer is sized to the full stream length, so the returned array's length equals the
        // resource's length.
        var source = new byte[stream.Length];
        stream.Read(source, 0, source.Length);
        Log.Debug(() =>$"Resource {resourceName} was loaded, {source.Length} bytes");
        bytes = source;
        return true;
    }
}
