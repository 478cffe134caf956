/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named library
 * of audio byte arrays. The constructor keeps only resource names with a supported sound
 * extension, strips this class's namespace and the extension, and publishes the result as a
 * read-only observable list. A load by name checks a case-insensitive cache first. On a miss it
 * matches candidate file names against the resource list under a lock, reads the whole stream into
 * memory and caches the bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once per process and shared by every instance; used both to build the published list
    /// and to resolve loads.
    /// </summary>
    private static readonly string[] EmbeddedResourcesName = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceName;

    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> audioByFileNameCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource names check-up: {EmbeddedResourcesName.DumpToString()}");
        }

        var namespaceMark = typeof(EmbeddedSoundLibrarySource).Namespace;
        var soundFileExtensions = GetSupportedExtensions();
        // Example: "TordaLor.Resources.Notifications.Ding.wav" loses the namespace and dot to give
        // "Ding.wav", then its extension to give "Ding". The filter tests the extension of the
        // full name, and Path.GetExtension returns it with the leading dot, so supported
        // extensions must include the dot to match.
        var embeddedResources = EmbeddedResourcesName
            .Select(x => new ResourceAlias<string, string>(
                x,
                System.IO.Path.GetFileNameWithoutExtension(x.Replace(namespaceMark + ".", string.Empty))))
            .Where(x => soundFileExtensions.Any(y => string.Equals(y, System.IO.Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(embeddedResources));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{namespaceMark}] Loaded resources: {embeddedResources.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] audio)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading source: {sourceName}, current cache size: {audioByFileNameCache.Count}");
        }
        // Fast path without the lock; ConcurrentDictionary reads are thread-safe.
        if (audioByFileNameCache.TryGetValue(sourceName, out audio))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Returning cached sound: {sourceName}");
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound {sourceName} is not cached, loading...");
        }
            
        // Only the loading and cache write are serialized; the cache is not checked again inside
        // the lock.
        lock (audioByFileNameCache)
        {
            // A null result counts as failure, so the cache never holds null.
            if (TryToLoadAudio(sourceName, out var loaded) && loaded != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Successfully loaded sound: {sourceName}");
                }
                audioByFileNameCache[sourceName] = loaded;
                audio = loaded;
                return true;
            }

            Log.Warn($"Failed to load sound: {sourceName}");
            audio = null;
        }

        return false;
    }

    private bool TryToLoadAudio(string soundName, [CanBeNull] out byte[] audio)
    {
        var currentAssembly = Assembly.GetExecutingAssembly();
        var namespaceMark = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Prefixing the namespace lets candidates compare directly with full manifest resource
        // names.
        var soundFiles = GetSoundFileCandidates(soundName)
            .Select(x => namespaceMark + "." + x)
            .ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Getting audio\nCandidates: {soundFiles.DumpToString()}\n");
        }

        string resourceName = null;
        // The break leaves only the inner loop, so the scan covers every resource and the last
        // matching one wins.
        foreach (var sourceName in EmbeddedResourcesName)
        {
            foreach (var soundFile in soundFiles)
            {
                if (string.Equals(soundFile, sourceName, StringComparison.OrdinalIgnoreCase))
                {
                    // The match ignores case, so this logs when only the casing differs.
                    if (sourceName != soundFile && Log.IsDebugEnabled)
                    {
                        Log.Debug($"Sound {sourceName} does not match candidate {soundFile}");
                    }
                    resourceName = sourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"No source found for [{soundName}]");
            }
            audio = null;
            return false;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found resource {resourceName}");
        }
        // Returns null when the assembly has no resource with this name.
        var resourceStream = currentAssembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var resources = currentAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Could not found resource steam for {resourceName} in the following assembly resources: {resources.DumpToString()}");
            }
            audio = null;
            return false;
        }

        using (resourceStream)
        {
            // The buffer is sized from the stream length and filled with a single Read call.
            var byteArray = new byte[resourceStream.Length];
            resourceStream.Read(byteArray, 0, byteArray.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"OK:{resourceName} size: {byteArray.Length}");
            }

            audio = byteArray;
            return true;
        }
    }
}
