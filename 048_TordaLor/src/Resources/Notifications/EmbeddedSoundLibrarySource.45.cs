/*
 * Exposes the sound files embedded in the executing assembly as a named library, and returns their
 * bytes on request with caching. The constructor scans the manifest resource names once. It strips
 * the class namespace prefix and the extension, and keeps only names whose extension is in the
 * supported set. TryToLoadSourceByName checks a case-insensitive cache first. On a miss it locks,
 * resolves the name to a real resource through candidate names, reads the stream into a byte array
 * and caches it. Failed lookups are not cached, so they repeat the search on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once per type load; both the constructor's list and the name matching in
    /// LoadFromEmbeddedResource use this snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;

    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one entry; values hold the whole file contents.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedTable = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("List of embedded notification sounds" + ResourceNames.DumpToString());
        }
        var baseNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensionsSet = GetSupportedExtensions();
        // Example: "TordaLor.Resources.Notifications.ding.wav" loses the
        // "TordaLor.Resources.Notifications." prefix to give "ding.wav", then "ding". Replace
        // removes every occurrence of the prefix, not only a leading one.
        var soundNames = ResourceNames
            .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(baseNamespace+".", string.Empty)) })
            .Where(x => extensionsSet.Any(e => string.Equals(e, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName).ToArray();
        // The list is fixed after construction; the read-only wrapper keeps callers from changing
        // it.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{baseNamespace}] List of notification sounds: {soundNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;
    
    public override bool TryToLoadSourceByName(string name, out byte[] content)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"name: {name}; CacheSize: {cachedTable.Count}");
        }
        // Fast path without the lock; ConcurrentDictionary makes this read safe alongside writes
        // made inside the lock.
        if (cachedTable.TryGetValue(name, out content))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Resource was found in cache: " + name);
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug("name: " + name + " is not cached, trying to load resource...");
        }
        // Locking the dictionary instance serialises resource loading across threads.
        lock (cachedTable)
        {
            if (!LoadFromEmbeddedResource(name, out var loaded) || loaded == null)
            {
                Log.Warn("Resource was not found in cache: " + name);
                content = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug("Resource hit in table: " + name);
            }
            // Only successful loads reach the cache, so a missing name is searched for again on
            // the next call.
            cachedTable[name] = loaded;
            content = loaded;
            return true;
        }
    }

    private bool LoadFromEmbeddedResource(string name, out byte[] content)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var baseNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each candidate gets the namespace prefix, which turns it into a full manifest name like
        // those in ResourceNames.
        var candidateNames = GetResourceNameCandidates(name).Select(x => baseNamespace + "." + x).ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Resource name candidates: " + candidateNames.DumpToString() + ")");
        }

        string resourceName = null;
        // The break leaves only the inner loop, so when several resources match, the last one in
        // ResourceNames wins.
        foreach (var existingName in ResourceNames)
        {
            foreach (var candidateName in candidateNames)
            {
                if (!string.Equals(candidateName, existingName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The ordinal inequality is true only when the names match except for case.
                if (existingName != candidateName && Log.IsDebugEnabled)
                {
                    Log.Debug($"Resource name {existingName} differs in case from {candidateName}");
                }
                resourceName = existingName;
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("name: " + name + " is not found in list of resource names, no resource name found");
            }
            content = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug("resourceName: " + resourceName + ")");
        }
            
        // resourceName comes from the cached name list, and the stream is opened under the name's
        // exact casing.
        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var allResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Failed to find resource " + resourceName + "..., available resources: " + allResourceNames.DumpToString());
            }
            content = null;
            return false;
        }

        // The using block disposes the stream once its bytes have been copied.
        using (resourceStream)
        {
            // The buffer is sized to the whole resource from the stream's Length, and a single
            // Read call copies into it.
            var result = new byte[resourceStream.Length];
            resourceStream.Read(result, 0, result.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"LOADED {resourceName} (LENGTH: {result.Length})");
            }
            content = result;
            return true;
        }
    }
}
