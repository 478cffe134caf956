/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named sound
 * library. The constructor reads the assembly's resource names and keeps those with a supported
 * extension. It publishes them as a fixed list, with the namespace and extension stripped. Loading
 * by name first checks a case-insensitive byte cache. On a miss, it takes a lock, matches
 * candidate file names against the resource list, reads the whole resource into an array and
 * caches it for later calls.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys compare ignoring case, so "Ding" and "ding" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedSources = new(StringComparer.OrdinalIgnoreCase);

    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once for the type and shared by every instance, both for building the name list and for
    /// the lookup loop.
    /// </summary>
    private static readonly string[] resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug($"All embedded resources:\n\t{resources.DumpToString()}");
        
        var resourcesNamespace = GetType().Namespace;

        var supportedExtensions = GetSupportedExtensions();
        // The namespace prefix is removed and then the extension. For example,
        // "TordaLor.Resources.Notifications.ding.wav" is listed as "ding". The extension filter
        // checks the full resource name.
        var mappedSources = resources
            .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(resourcesNamespace + ".", string.Empty)) })
            .Where(x =>
            {
                var extension = Path.GetExtension(x.InternalResourceName);
                return supportedExtensions.Any(y => string.Equals(y, extension, StringComparison.OrdinalIgnoreCase));
            })
            .Select(x => x.SourceName).ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(mappedSources));
        if (Log.IsDebugEnabled) Log.Debug($"Resources from namespace {resourcesNamespace}:\n\t{mappedSources.DumpToString()}");
    }
    
    /// <summary>
    /// The list is built once in the constructor and never changes afterwards.
    /// </summary>
    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string resourceName, out byte[] source)
    {
        if (Log.IsDebugEnabled) Log.Debug($"Searching for embedded sound file with name '{resourceName}', already cached sources: {cachedSources.Count}");
        // A cache hit returns without taking the lock; only a miss goes on to the locked load.
        if (cachedSources.TryGetValue(resourceName, out source))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Returning previously cached source '{resourceName}'");
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Trying to load embedded resource with name '{resourceName}'");
        lock (cachedSources)
        {
            // Null data is treated as a failure, so the cache never holds null, and the caller
            // gets false with a null source.
            if (TryLoadSourceInternal(resourceName, out var data) && data != null)
            {
                if (Log.IsDebugEnabled) Log.Debug($"Successfully loaded embedded resource '{resourceName}'");
                cachedSources[resourceName] = data;
                source = data;
                return true;
            }
            else
            {
                Log.Warn($"Failed to load embedded resource '{resourceName}'");
                source = null;
                return false;
            }
        }
    }

    private bool TryLoadSourceInternal(string resourceName, out byte[] soundData)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourcesNamespace = GetType().Namespace;
        // Each name from GetCandidateFileNames gets this class's namespace as a prefix, so
        // "ding.wav" becomes "TordaLor.Resources.Notifications.ding.wav", the form manifest names
        // take.
        var allResources = GetCandidateFileNames(resourceName).Select(x => $"{resourcesNamespace}.{x}").ToArray();
        
        if (Log.IsDebugEnabled) Log.Debug($"Searching for embedded sources, candidates: '{allResources.DumpToString()}'");

        string matchingResource = null;
        // The break leaves only the inner loop, so later resources are still checked and the last
        // one that matches wins.
        foreach (var res in resources)
        {
            foreach (var candidate in allResources)
            {
                if (string.Equals(candidate, res, StringComparison.OrdinalIgnoreCase))
                {
                    // A difference in case is only logged. The resource's own spelling is kept
                    // because GetManifestResourceStream looks names up by exact case.
                    if (res != candidate)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Resource name '{res}' differs in case from '{candidate}'");
                    }
                    matchingResource = res;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(matchingResource))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Failed to find embedded resource '{resourceName}'");
            soundData = null;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Found potential resource '{matchingResource}' matching '{resourceName}'");

        var resourceStream = assembly.GetManifestResourceStream(matchingResource);
        if (resourceStream is null)
        {
            // This local hides the static field and re-reads the names only for the log message.
            var resources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Failed to find embedded resource '{matchingResource}', supported resources: {resources.DumpToString()}");
            soundData = null;
            return false;
        }

        using (resourceStream)
        {
            // The buffer is sized to the stream's full length and filled by one Read call.
            var data = new byte[resourceStream.Length];
            resourceStream.Read(data, 0, data.Length);
            if (Log.IsDebugEnabled) Log.Debug($"Successfully loaded embedded resource with name '{matchingResource}', bytes: {data.Length}");
            soundData = data;
            return true;
        }
    }
}
