/*
 * Serves notification sounds that are compiled into the assembly as manifest resources. The
 * constructor scans the resource list once, strips this namespace's prefix, keeps names whose
 * extension matches GetDefaultExtensions, and exposes the bare names through SourceName.
 * TryToLoadSourceByName first checks a case-insensitive byte cache. On a miss it takes a lock,
 * expands the name with GetAlternateFileNames, matches the result against the resource list, and
 * reads the matching stream into a byte array that is cached on success. Failed lookups are not
 * cached, so every retry searches again.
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
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keyed case-insensitively, so "Ding" and "ding" share one cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Captured once when the type initialises; both the constructor and every lookup scan this
    /// snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[ResourceSoundLibrarySource] Embedded resources total count: {ResourceNames.DumpToString()}");
        }
            
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var allowedExtensions = GetDefaultExtensions();
        // Example: "TordaLor.Resources.Notifications.alert.wav" yields InternalResourceName
        // "alert.wav" and SourceName "alert", and is kept only if ".wav" equals an allowed
        // extension ignoring case. Replace removes every occurrence of the prefix, not just a
        // leading one.
        var supportedSourceNames = ResourceNames.Select(item => new {InternalResourceName = item.Replace(resourceNamespace + ".", string.Empty), SourceName = Path.GetFileNameWithoutExtension(item.Replace(resourceNamespace + ".", string.Empty))})
            .Where(item => allowedExtensions.Any(x => string.Equals(x, Path.GetExtension(item.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName).ToArray();
        // Holds the short names, without namespace prefix or extension, that callers
        // pass to TryToLoadSourceByName.
        sourceNames = new(new ObservableCollection<string>(supportedSourceNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[ResourceEmbeddedSoundLibrarySource] Supported extensions: {resourceNamespace}.*{{{supportedSourceNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;
    public override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[ResourceSoundLibrarySource] Trying to load sound {name}, path count: {cache.Count}");
        }
            
        // This fast path runs without the lock, because reads on the concurrent dictionary are
        // thread-safe.
        if (cache.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[ResourceSoundLibrarySource] Processed from cache resource: {name}");
            }

            return true;
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[ResourceSoundLibrarySource] Attempting to loadByName resource {name} to sound library...");
        }
            
        // Misses are serialised here, but the cache is not checked again inside the lock. Two
        // threads missing the same name each read the resource, and the later assignment replaces
        // the earlier one.
        lock (cache)
        {
            // Success alone is not enough; a null array is also treated as a failure.
            if (TryLoadEmbeddedResource(name, out var resource) && resource != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Registering resource to internal cache: {name}");
                }
                    
                cache[name] = resource;
                data = resource;
                return true;
            }

            Log.Warn($"Unable to loadByName sound from resources: {name}");
            data = null;
            return false;
        }
    }

    private bool TryLoadEmbeddedResource(string name, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        // Each alternate file name becomes a full resource name by prefixing this namespace,
        // matching how the compiler names embedded resources.
        var allResourceNames = GetAlternateFileNames(name).Select(x => resourceNamespace + "." + x).ToArray();
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[ResourceSoundLibrarySource] Expanded name -> {allResourceNames.DumpToString()}");
        }
            
        string locatedResourceName = null;
        // The break leaves only the inner loop, so scanning continues and the last matching entry
        // in ResourceNames wins. The stored actual name, not the searched pattern, is what gets
        // opened, which lets a differently cased resource still load.
        foreach(var resourceName in ResourceNames)
        {
            foreach (var searchedPattern in allResourceNames)
            {
                if (string.Equals(searchedPattern, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (resourceName != searchedPattern)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[ResourceSoundLibrarySource] Case-insensitive sound name locator used {resourceName} instead of {searchedPattern}");
                        }
                    }
                    locatedResourceName = resourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(locatedResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[ResourceSoundLibrarySource] Unable to resolve name through embedded resources: {name}");
            }
                
            data = default;
            return false;
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[ResourceSoundLibrarySource] Attempting to loadByName resource {locatedResourceName}");
        }

        // Returns null when no resource has this exact name.
        var resourceStream = assembly.GetManifestResourceStream(locatedResourceName);
        if (resourceStream == null)
        {
            var allResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Unable to loadByName {locatedResourceName} as embedded resource, available resources: {allResources.DumpToString()}");
            }
                
            data = default;
            return false;
        }

        // Disposes the stream when the method returns, including after the read below.
        using var _ = resourceStream;
            
        // The buffer is sized from the stream's Length and filled with a single Read call before
        // being returned whole.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loaded embedded resource {locatedResourceName} -> {buffer.Length} bytes");
        }

        data = buffer;
        return true;
    }
}
