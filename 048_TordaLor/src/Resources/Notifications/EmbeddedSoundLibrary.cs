/*
 * Lists and serves notification sounds that are embedded as manifest resources in the executing
 * assembly. The constructor filters resource names by the supported extensions and exposes their
 * short names through SourceName. TryToLoadSourceByName turns a requested name into resource
 * bytes, first through a case-insensitive cache and otherwise through TryToLoadEmbeddedResource.
 * That helper expands the name into candidates, prefixes each with this class's namespace, matches
 * them against the resource names ignoring case, and reads the matched stream into one array.
 * Successful loads are cached for later calls, but failures are not, so a later call tries again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Audio.Services;
using TordaLor.Scaffolding;
using PropertyBinder;
using DynamicData;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per type, this array is shared by the constructor's listing and by every lookup in
    /// TryToLoadEmbeddedResource.
    /// </summary>
    private static readonly string[] EmbeddedResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    /// <summary>
    /// Keys ignore case, so requests for "Ping" and "ping" share one cached array.
    /// </summary>
    private readonly ConcurrentDictionary<string,byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceNames;

    public EmbeddedSoundLibrary()
    {
        var baseResourcePath = GetType().Namespace;
        var supportedExtensions = GetSupportedExtensions();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded sound resources detected:\n {EmbeddedResourceNames.DumpToString()}");
        }
            
        // Short name example: "TordaLor.Resources.Notifications.ping.wav" loses the namespace
        // prefix and then its extension, giving "ping". The extension filter runs on the full
        // resource name, ignoring case.
        var internalResourceNames = EmbeddedResourceNames
            .Select(resourceName => new
            {
                InternalResourceName = resourceName,
                ResourceName = Path.GetFileNameWithoutExtension(resourceName.Replace($"{baseResourcePath}.", string.Empty))
            })
            .Where(resource => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(resource => resource.ResourceName)
            .ToArray();
            
        // The wrapper is built over a fresh collection that nothing in this class changes
        // afterwards, so the list stays as it was found at construction.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(internalResourceNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded sound resources (of type: {baseResourcePath}):\n{internalResourceNames.DumpToString()}");
        }
    }
        
    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceData)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[AudioDataSource] Trying to get audio sample {sourceName}, cached samples size: {cache.Count}");
        }
        // This check runs without the lock, so repeat requests get the cached array without
        // waiting on a load in progress.
        if (cache.TryGetValue(sourceName, out resourceData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[AudioDataSource] Got audio sample {sourceName} from cache");
            }
            return true;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[AudioDataSource] Loading audio sample {sourceName}");
        }
        lock (cache)
        {
            // A false result and a null array both count as failure: the out value is set to null
            // and nothing is cached.
            if (!TryToLoadEmbeddedResource(sourceName, out var loadedData) || loadedData == null)
            {
                Log.Warn($"[AudioDataSource] Couldn't load audio sample {sourceName}");
                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[AudioDataSource] Loaded audio sample {sourceName}");
            }
                
            // The indexer overwrites any entry already stored under this name rather than
            // throwing.
            cache[sourceName] = loadedData;
            resourceData = loadedData;
        }

        return true;
    }
        
    private bool TryToLoadEmbeddedResource(string sourceName, out byte[] resourceData)
    {
        var executingAssembly = Assembly.GetExecutingAssembly();
        var baseResourcePath = GetType().Namespace;
        // Candidates come from the base class, and each gets this class's namespace as a prefix,
        // the same prefix the constructor strips. A candidate such as "ping.wav" becomes
        // "TordaLor.Resources.Notifications.ping.wav".
        var internalResourceNames = GetResourceCandidates(sourceName).Select(candidateName => $"{baseResourcePath}.{candidateName}").ToArray();
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded sound resource candidates:\n{internalResourceNames.DumpToString()}");
        }

        string internalResourceName = default;
        // The break leaves only the inner loop, so the scan goes on over the remaining resource
        // names, and the last one that matches any candidate wins.
        foreach (var resourceName in EmbeddedResourceNames)
        {
            foreach (var candidate in internalResourceNames)
            {
                if (string.Equals(candidate, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (resourceName != candidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[AudioDataSource] {resourceName} != {candidate}");
                        }
                    }
                    // The stored name keeps the assembly's spelling, not the candidate's, so the
                    // stream lookup below uses the name exactly as it was embedded.
                    internalResourceName = resourceName;
                    break;
                }
            }
        }
            
        // This branch is also taken when there are no candidates at all, because the name then
        // stays null.
        if (string.IsNullOrEmpty(internalResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[AudioDataSource] Requested sound source {sourceName} not found");
            }
            resourceData = null;
            return false;
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[AudioDataSource] Loading embedded audio sample {internalResourceName}");
        }
            
        var resourceStream = executingAssembly.GetManifestResourceStream(internalResourceName);
        if (resourceStream == null)
        {
            var embeddedResourceNames = executingAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load audio resource {internalResourceName}\n{embeddedResourceNames.DumpToString()}");
            }
                
            resourceData = null;
            return false;
        }
            
        using (var memoryStream = resourceStream)
        {
            // The buffer is sized from the stream's Length and is returned once the stream has
            // been disposed by the using block.
            var buffer = new byte[memoryStream.Length];
            memoryStream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[AudioDataSource] Loaded audio sample {internalResourceName}, size: {buffer.Length}");
            }
            resourceData = buffer;
            return true;
        }
    }
}
