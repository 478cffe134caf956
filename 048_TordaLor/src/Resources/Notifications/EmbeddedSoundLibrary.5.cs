/*
 * Serves notification sounds stored as resources embedded in the executing assembly, caching
 * loaded bytes by name. The constructor builds the public list of sound names from manifest
 * resource names that carry a supported extension. TryToLoadSourceByName answers from the cache
 * when it can. Otherwise, under a lock, it calls TryLoadSourceByNameInternal, which matches
 * candidate names against the manifest and reads the resource into a byte array that is then
 * cached. Failed lookups are not cached.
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

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();

    /// <summary>
    /// Keys compare case-insensitively, so "Ping" and "ping" share one cache entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase); 
    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Static, so the manifest name list is read once per type and shared by the constructor and
    /// every lookup.
    /// </summary>
    private static readonly string[] SettingsFiles = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Avaialble embedded resources: " + SettingsFiles.DumpToString());
        }
        var internalNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // A resource keeps its name only if its extension matches a supported one, ignoring case.
        // Every occurrence of this namespace plus a dot is removed, then the last extension is
        // dropped. For example, "TordaLor.Resources.Notifications.Sounds.ping" with a supported
        // extension becomes "Sounds.ping". A resource from another namespace keeps its full
        // prefix.
        var container = SettingsFiles
            .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(internalNamespace + ".", string.Empty))}).Where(x => supportedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase))).Select(x => x.SourceName).ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(container));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{internalNamespace}] Built-in resource names: " + container.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string nameId, out byte[] data)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[SocundLibraryCacheSource] Trying to load resource {nameId}, cache size: {cache.Count}");
        }
        // Lock-free fast path: a cached hit returns at once without touching the manifest.
        if (cache.TryGetValue(nameId, out data))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Found cached element " + nameId);
            }
            return true;
        }
        else
        { 
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Acquiring lock for cache: " + nameId);
            }
            // The cache is not checked again inside the lock. Two callers that miss together each
            // load the resource, and the later write replaces the first entry.
            lock (cache)
            {
                // A null payload counts as a failure, so null is never stored in the cache.
                if (TryLoadSourceByNameInternal(nameId, out var loaded) && loaded != null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Cached element {nameId}");
                    }
                    cache[nameId] = loaded;
                    data = loaded;
                    return true;
                }
                // Nothing is cached on failure, so every later request for the same name scans
                // again and logs this warning again.
                Log.Warn($"Failed to find embedded resource {nameId}");
                data = null;
            }
        } 
        return false;    
    } 
         
    private bool TryLoadSourceByNameInternal(string nameId, out byte[] data)
    { 
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate name is looked up directly under this namespace, as listed, and under its Sounds folder.
        var themePaths = GetCandidateNames(nameId).SelectMany(x => new[] { $"{resourceNamespace}.{x}", $"{resourceNamespace}.Sounds.{x}" }).ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Theme paths: {themePaths.DumpToString()}");
        }
        var resourcePath = default(string);
        // The break exits only the inner loop. The outer loop keeps going, so if several manifest
        // entries match, the last one in manifest order sets resourcePath.
        foreach (var path in SettingsFiles)
        {
            foreach (var themePath in themePaths)
            {
                if (string.Equals(themePath, path, StringComparison.OrdinalIgnoreCase))
                {
                    // The earlier test ignores case, so this only logs when the two names differ
                    // in case. The manifest's own spelling is kept as the path to open.
                    if (path != themePath)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Replacing default resource path with preffered, '{path}'->'{themePath}'");
                        }
                    }
                    resourcePath = path;
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(resourcePath))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Couldn't find embedded resource container for resource '{nameId}'");
            }
            data = default;
            return false;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found embedded resource container {resourcePath}");
        }
        // Returns null when no resource has this name, which is handled next.
        var resourceStream = assembly.GetManifestResourceStream(resourcePath);
        if (resourceStream == null)
        {
            var availablePaths = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource path {resourcePath} is missing from resources, available paths: {availablePaths.DumpToString()}");
            }
            data = default;
            return false;
        }
        using (var stream = resourceStream)
        {
            // The buffer is sized from the stream's Length and filled by a single Read call.
            var container = new byte[stream.Length];
            stream.Read(container, 0, container.Length);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded embedded resource, {resourcePath}, size: {container.Length}");
            }
            data = container;
            return true;
        } 
    }
}
