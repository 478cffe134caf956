/*
 * Lists and loads the notification sounds that are embedded as manifest resources in the executing
 * assembly, and caches their bytes by name. The constructor keeps each resource whose extension is
 * supported and publishes its short name as a fixed read-only collection. TryToLoadSourceByName
 * checks a case-insensitive cache without locking. On a miss, it calls LoadSourceData under a lock
 * on that cache. LoadSourceData matches the candidate names against the resource list, reads the
 * matching stream into a byte array and returns it for caching.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

[UsedImplicitly]
internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    
    /// <summary>
    /// Read once when the type is initialized; both the constructor's name list and every lookup in
    /// LoadSourceData scan this same array.
    /// </summary>
    private static readonly string[] AllResourceNames = Assembly.GetExecutingAssembly()
        .GetManifestResourceNames();
        
    /// <summary>
    /// Keys compare case-insensitively, so "Ping" and "ping" share one entry; callers receive the
    /// cached array instance itself.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> sourceCache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceName;

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading sounds from resources: {AllResourceNames.DumpToString()}");
        }
            
        var rootNamespace = typeof(EmbeddedSoundLibrary).Namespace!;
        var extensions = GetSupportedExtensions();
        // Each resource is reduced to a display name by removing the namespace prefix and then the
        // extension, e.g. "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only
        // resources whose extension is in GetSupportedExtensions, compared case-insensitively, are
        // kept.
        var names = AllResourceNames.Select(x => new
            {
                ResourceFileName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(rootNamespace + ".", string.Empty))
            })
            .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.ResourceFileName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The inner ObservableCollection is not kept in a field, so the published list never
        // changes after construction.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loaded embedded sound sources: {rootNamespace} -> {names.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    /// <summary>
    /// On a cache hit this returns without taking the lock. The lock only makes loads run one at a
    /// time: the cache is not checked again inside it, so two threads missing on the same name each
    /// read the resource, and the later write replaces the earlier one.
    /// </summary>
    public override bool TryToLoadSourceByName(string name, out byte[] source)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to locate source by {name}, cache entries: {sourceCache.Count}");
        }
            
        if (sourceCache.TryGetValue(name, out source))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded original source by query: {name}");
            }
            return true;
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Source {name} was not found in cache, loading from UnmanagedResources");
        }
        lock (sourceCache)
        {
            // A false result or null data leaves source null, and nothing is cached, so the next
            // call for that name searches the resources again.
            if (!LoadSourceData(name, out var sourceData) || sourceData == null)
            {
                Log.Warn($"Cound not found source by name: {name}");
                source = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found raw resource, resource: {name}");
            }
                
            sourceCache[name] = sourceData;
            source = sourceData;
        }

        return true;
    }

    private bool LoadSourceData(string name, out byte[] sourceData)
    {
        var sourceDataResourceFound = default(byte[]);
        var assembly = Assembly.GetExecutingAssembly();
        var rootNamespace = typeof(EmbeddedSoundLibrary).Namespace!;
        
        // Each candidate x becomes rootNamespace + "." + x, e.g. "ping.wav" becomes
        // "TordaLor.Resources.Notifications.ping.wav", to match the full manifest names.
        var candidateResourceNames = GetCandidateFileNames(name)
            .Select(x => rootNamespace + "." + x)
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"All available options: {candidateResourceNames.DumpToString()}");
        }
            
        string sourceResourceName = null;
        // The break leaves only the inner loop, so the outer loop keeps scanning. If several
        // resources match, the one latest in AllResourceNames wins, whatever the candidate order.
        foreach (var allResourceName in AllResourceNames)
        {
            foreach (var candidateResourceName in candidateResourceNames)
            {
                if (string.Equals(candidateResourceName, allResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (allResourceName != candidateResourceName)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Requested name {allResourceName} != actual name {candidateResourceName}, but they are equal by case-insensitive");
                        }
                    }
                    
                    // The name is taken from the assembly's own list rather than from the
                    // candidate, because GetManifestResourceStream matches names exactly by case.
                    sourceResourceName = allResourceName;
                    break;
                }
            }
        }

        // No resource matched any candidate, so sourceData is null and the method returns false.
        if (string.IsNullOrEmpty(sourceResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Unable to locate source resource name corresponding to {name}, will use default sound");
            }
            sourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading data from resource: {sourceResourceName}");
        }
        // A null stream means the assembly does not return a resource by this name; the full list
        // is logged to help compare names.
        var sourceDataResource = assembly.GetManifestResourceStream(sourceResourceName);
        if (sourceDataResource == null)
        {
            var unmanagedResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($" Somehow there are no resource by name: {sourceResourceName}, all embedded resources: {unmanagedResourceNames.DumpToString()}");
            }

            sourceData = null;
            return false;
        }

        using (sourceDataResource)
        {
            // The buffer is sized from the stream's Length, and the using block disposes the
            // stream once the data is returned.
            sourceDataResourceFound = new byte[sourceDataResource.Length];
            sourceDataResource.Read(sourceDataResourceFound, 0, sourceDataResourceFound.Length);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded raw resource {sourceResourceName}, size: {sourceDataResourceFound.Length}");
            }
            sourceData = sourceDataResourceFound;
            return true;
        }
    }
}
