/*
 * Serves sounds embedded as manifest resources under this class's namespace, listing them by short
 * name and returning their raw bytes on request. The constructor keeps only resources whose
 * extension matches one from GetDefaultFileNames and strips the namespace prefix and extension to
 * build the read-only name list. TryToLoadSourceByName answers from a case-insensitive cache when
 * it can. On a miss, it takes a lock, expands the name into file-name variants and matches them
 * against the resource names. It then reads the matched resource whole and caches the bytes. Any
 * failure returns false with null data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : AudioSourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per type and shared by every instance, so both the constructor's name list and the
    /// lookup loop search the same array.
    /// </summary>
    private static readonly string[] ResourceNames = typeof(EmbeddedSoundLibrary).Assembly.GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNameReadonly;
    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        Log.Debug(() => $"Resources: {ResourceNames.DumpToString()}");

        var existingExtensions = GetDefaultFileNames();
        // The namespace prefix and extension are dropped for display, so
        // "TordaLor.Resources.Notifications.ding.wav" is listed as "ding".
        var sourceNameRedirection = ResourceNames
            .Select(x => new {ResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{typeof(EmbeddedSoundLibrary).Namespace}.", string.Empty))})
            .Where(voiceLine => existingExtensions.Any(x => string.Equals(x, Path.GetExtension(voiceLine.ResourceName), StringComparison.OrdinalIgnoreCase)))
            .ToArray();
        var sourceNames = sourceNameRedirection.Select(x => x.SourceName).ToArray();
        sourceNameReadonly = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        Log.Debug(() => $"Available colors: {typeof(EmbeddedSoundLibrary).Namespace} => {sourceNames.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNameReadonly;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] data)
    {
        Log.Debug(() => $"Loading sound data for {sourceName}, cache size: {soundCache.Count}");
        // Cache hits return here without taking the lock.
        if (soundCache.TryGetValue(sourceName, out data))
        {
            Log.Debug(() => $"Found sound in cache: {sourceName}");
            return true;
        }

        Log.Debug(() => $"Not found in cache: {sourceName}, loading from resources");
        // Only misses take the lock, so loads from resources run one at a time.
        lock (soundCache)
        {
            if (TryLoadSourceFromResources(sourceName, out var result) && result != default)
            {
                Log.Debug(() => $"Adding to cache: {sourceName}");
                soundCache[sourceName] = result;
                data = result;
                return true;
            }

            Log.Warn(() => $"Failed to load sound {sourceName} from resources");
        }

        // Failures are not cached, so a later call for the same name searches the resources again.
        data = null;
        return false;
    }

    private bool TryLoadSourceFromResources(string sourceName, out byte[] data)
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        // Each variant gets the namespace prefix: a variant "ding.wav" becomes
        // "TordaLor.Resources.Notifications.ding.wav", the inverse of the constructor's stripping.
        var possibleResourceNames = GetFileNameVariants(sourceName)
            .Select(x => $"{typeof(EmbeddedSoundLibrary).Namespace}.{x}")
            .ToArray();
        Log.Debug(() => $"Possible resource names: {possibleResourceNames.DumpToString()}");

        string resourceName = default;
        // The break leaves only the inner loop, so the scan goes on through every resource; if
        // several match, the last one in ResourceNames is used.
        foreach (var resource in ResourceNames)
        {
            foreach (var possibleResourceName in possibleResourceNames)
            {
                if (string.Equals(possibleResourceName, resource, StringComparison.OrdinalIgnoreCase))
                {
                    if (possibleResourceName != resource)
                    {
                        Log.Debug(() => $"Case-insensitive comparison matched: {resource} <=> {possibleResourceName}");
                    }
                    resourceName = resource;
                    break;
                }
            }
        }

        // Still empty when no resource matched any variant.
        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug(() => $"Cannot find resource {sourceName}");
            data = null;
            return false;
        }
        
        Log.Debug(() => $"Resource is {resourceName}");
        using var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var alternativeNames = assembly.GetManifestResourceNames();
            Log.Debug(() => $"Cannot find resource {resourceName} in assembly, alternative names: {alternativeNames.DumpToString()}");
            data = null;
            return false;
        }
        
        // The buffer is sized to the full stream length and filled by a single Read call.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);
        
        Log.Debug(() => $"Initialized {resourceName}, buffer size: {buffer.Length}");
        data = buffer;
        return true;
    }
}
