/*
 * Serves sound data embedded as manifest resources in the executing assembly, listing them under
 * short names and returning their bytes on request. The constructor builds the name list from
 * resource names read once into a static array. TryToLoadSourceByName checks a case-insensitive
 * cache first. On a miss it calls TryToLoadResource while holding a lock on the cache, then stores
 * any bytes it gets back. TryToLoadResource rebuilds full resource names by putting the namespace
 * back in front of each extension variant of the requested name, and reads the matching stream
 * into a byte array.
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
    /// Filled once in the constructor and not changed afterwards, so observers of this collection
    /// see no later updates.
    /// </summary>
    private readonly ReadOnlyObservableCollection<string> sourceNames;

    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one entry. Loaded byte arrays stay here for the
    /// lifetime of the instance.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Static, so the assembly's resource names are read once and shared by every instance and
    /// every lookup.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Listing embedded resources:" + ResourceNames.DumpToString());
        }

        // The same namespace prefix is added back in TryToLoadResource, so the listed names and
        // the lookup stay consistent.
        var namespaceToStrip = typeof(EmbeddedSoundLibrary).Namespace;
        var resourceExtensions = GetDefaultSourceExtensions();
        // Source names are resource names with the namespace prefix and the extension removed. For
        // example, "TordaLor.Resources.Notifications.ping.wav" lists as "ping". Only resources
        // whose extension is one of the default source extensions are listed, compared ignoring
        // case.
        var schemaOrder = (from x in ResourceNames select new ResourceMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(namespaceToStrip + ".", string.Empty))))
           .Where(x => resourceExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
           .Select(x => x.SourceName)
           .ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(schemaOrder));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found resources in {namespaceToStrip}: {schemaOrder.DumpToString()}");
        }
    }

    /// <summary>
    /// Returns the same wrapper each time, built in the constructor.
    /// </summary>
    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceData)
    {
        var listedResourceName = false;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[UnitySoundLibrarySource] Resolving source name: {sourceName} (cache count: {cache.Count})");
        }

        // Cache hits return here without taking the lock.
        if (cache.TryGetValue(sourceName, out resourceData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[UnitySoundLibrarySource] Found item in cache: {sourceName}");
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[UnitySoundLibrarySource] Item not cached - trying to load from assets: {sourceName}");
        }

        // Only misses take the lock, and the resource is read while it is held, so concurrent
        // misses load one at a time.
        lock (cache)
        {
            if (!TryToLoadResource(sourceName, out var data) || data == null)
            {
                Log.Warn($"[UnitySoundLibrarySource] Failed to find internal resource: {sourceName}");
                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[UnitySoundLibrarySource] Caching data for {sourceName}");
            }
            // Stored under the name as requested. The cache's comparer lets later requests that
            // differ only in case hit this entry.
            cache[sourceName] = data;
            resourceData = data;
            listedResourceName = true;
        }

        return listedResourceName;
    }

    private bool TryToLoadResource(string sourceName, out byte[] resourceData)
    {
        var namespaceToStrip = typeof(EmbeddedSoundLibrary).Namespace;

        var resolvingAssembly = Assembly.GetExecutingAssembly();

        // For a request "ping", each variant from GetExtensionVariants is prefixed, giving
        // "TordaLor.Resources.Notifications." followed by that variant.
        var candidateNames = GetExtensionVariants(sourceName).Select(x => $"{namespaceToStrip}.{x}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Candidate names: " + candidateNames.DumpToString() + ".");
        }

        string resolvedResourceName = null;
        // The break below ends only the inner loop, so the outer loop keeps scanning. A later
        // resource name that also matches replaces an earlier one.
        foreach (var resourceName in ResourceNames)
        {
            foreach (var candidateName in candidateNames)
            {
                if (!string.Equals(candidateName, resourceName, StringComparison.OrdinalIgnoreCase))
                    continue;

                // Reached when the names match only when case is ignored. The resource's own
                // casing is kept for opening the stream.
                if (resourceName != candidateName)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Resource name does not match {resourceName} -> {candidateName}");
                    }
                }

                resolvedResourceName = resourceName;
                break;
            }
        }

        if (string.IsNullOrEmpty(resolvedResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to list resource names with matching {sourceName} - returning NULL");
            }
            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading stream {resolvedResourceName}.");
        }
        
        // Uses the name exactly as the assembly lists it, not the candidate's casing.
        var stream = resolvingAssembly.GetManifestResourceStream(resolvedResourceName);
        if (stream == null)
        {
            var resources = resolvingAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to find resource name {resolvedResourceName} among resources:{resources.DumpToString()}.");
            }
            resourceData = null;
            return false;
        }

        using (stream)
        {
            // The buffer is sized from the stream's length and filled with a single Read call.
            var data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resolved {resolvedResourceName}, copied {data.Length} bytes");
            }

            resourceData = data;
            return true;
        }
    }
}
