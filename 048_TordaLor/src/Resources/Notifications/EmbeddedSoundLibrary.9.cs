/*
 * Exposes sound files embedded in this assembly as a named sound library. The constructor keeps
 * only manifest resources whose extension is in GetSupportedExtensions and publishes their short
 * names as a read-only collection. TryToLoadSourceByName serves bytes from a case-insensitive
 * cache. On a miss it locks and calls TryToLoadResource, which expands the name through
 * GetFileNamesWithExtensions, prefixes the class namespace, matches the result against the
 * manifest ignoring case, and reads the whole resource stream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once for the type and shared by every instance; both name discovery and loading match
    /// against this snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Bell" and "bell" share one cache entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled) Log.Debug($"[Notifications.NotificationSource] Discovered embedded sound sources: {ResourceNames.DumpToString()}");

        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var extensions = GetSupportedExtensions();

        // Example: resource "TordaLor.Resources.Notifications.bell.wav" becomes "bell.wav" after
        // the namespace prefix is removed, is kept if ".wav" is a supported extension, and is
        // published as "bell".
        var availableSounds = ResourceNames
            .Select(resource => new { InternalResourceName = resource, SourceName = Path.GetFileNameWithoutExtension(resource.Replace(resourceNamespace + ".", string.Empty)) })
            .Where(sound => extensions.Any(extension => string.Equals(extension, Path.GetExtension(sound.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(sound => sound.SourceName)
            .ToArray();

        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableSounds));

        if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Available sounds library for {resourceNamespace}: {availableSounds.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceBytes)
    {
        if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Trying to load internal resource by name '{name}', total loaded resources: {resourceCache.Count}");

        // Fast path without the lock; a hit returns the cached array itself.
        if (resourceCache.TryGetValue(name, out resourceBytes))
        {
            if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Found in cache:{name}");
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Resource {name} is not cached yet, loading...");
        // Loads run one at a time. A failed load stores nothing, so a later call with the same
        // name tries again.
        lock (resourceCache)
        {
            if (!TryToLoadResource(name, out var loadedBytes) || loadedBytes == null)
            {
                Log.Warn($"[EmbeddedSoundSource] Could not load resource by name {name}");
                return false;
            }

            if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Manifest resource has been created for {name}");
            resourceCache[name] = loadedBytes;
            resourceBytes = loadedBytes;

            return true;
        }
    }

    private bool TryToLoadResource(string name, out byte[] resourceBytes)
    {
        var assembly = Assembly.GetExecutingAssembly();

        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        // Each extension variant of the requested name becomes a full manifest name, such as
        // "TordaLor.Resources.Notifications.bell.wav".
        var candidates = GetFileNamesWithExtensions(name)
            .Select(candidate => resourceNamespace + "." + candidate)
            .ToArray();

        if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Resource fuzzy-linked to {candidates.DumpToString()}");

        string resourceName = null;
        // The break leaves only the inner loop, so when several manifest names match, the last one
        // in manifest order is used.
        foreach (var existingResource in ResourceNames)
        {
            for (var i = 0; i < candidates.Length; i++)
            {
                var candidate = candidates[i];
                if (string.Equals(candidate, existingResource, StringComparison.OrdinalIgnoreCase))
                {
                    // The names are already equal ignoring case; this only logs when their casing
                    // differs.
                    if (existingResource != candidate)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Matching resource by name, but not full resource name {existingResource} != {candidate}");
                    }

                    resourceName = existingResource;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Could not find any resource for {name}");
            resourceBytes = null;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Found internal resource by name {resourceName}");

        // The manifest name comes from the name snapshot, and the stream is opened with that exact
        // casing.
        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Manifest resource {resourceName} loaded from assembly, but returned null - available resources:{availableResources.DumpToString()}");
            resourceBytes = null;
            return false;
        }

        using (resourceStream)
        {
            // The buffer is sized to the full stream length, so the resource is returned as a
            // single array.
            var buffer = new byte[resourceStream.Length];
            resourceStream.Read(buffer, 0, buffer.Length);

            if (Log.IsDebugEnabled) Log.Debug($"[EmbeddedSoundSource] Manifest resource {resourceName} has been created, bytes: {buffer.Length}");

            resourceBytes = buffer;
            return true;
        }
    }
}
