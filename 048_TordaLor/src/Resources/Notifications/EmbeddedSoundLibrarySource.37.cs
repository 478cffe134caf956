/*
 * Lists the sound files embedded in this assembly under this class's namespace and returns their
 * bytes by name. The constructor builds the name list once from the manifest resource names.
 * TryToLoadSourceByName checks a case-insensitive byte cache first. On a miss it calls
 * ReadFromAssembly while holding a lock. ReadFromAssembly matches candidate file names against the
 * same resource list, reads the stream, and the caller stores the bytes in the cache.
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

internal sealed partial class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Keys compare ignoring case, so "Ding" and "ding" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> availableSourceNames;

    /// <summary>
    /// Read once for the type and shared by the constructor and ReadFromAssembly.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource names: {ResourceNames.DumpToString()}");
        }

        var resourceNamespace = GetType().Namespace;
        // For example, with namespace "TordaLor.Resources.Notifications", the resource
        // "TordaLor.Resources.Notifications.ding.wav" becomes "ding". Replace removes every
        // occurrence of the namespace-plus-dot, not only the leading one. The filter tests the
        // extension of the full resource name, dot included, against the supported list without
        // regard to case.
        var extensions = GetSupportedExtensions();
        // Each listed name is the resource name with the namespace plus its trailing dot removed and the
        // extension dropped.
        var names = ResourceNames
            .Select(x => new ResourceNameMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + ".", string.Empty))))
            .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();

        availableSourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{resourceNamespace}] Available resource names: {names.DumpToString()}");
        }
    }

    /// <summary>
    /// Fixed at construction, so resources are listed once and the list never changes afterwards.
    /// </summary>
    public override ReadOnlyObservableCollection<string> SourceName => availableSourceNames;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceData)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{sourceName}] Searching in cache (cache size: {cache.Count} entries)");
        }

        // Cache hits return without taking the lock.
        if (cache.TryGetValue(sourceName, out resourceData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found resource in cache: {sourceName}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource {sourceName} not found, searching for it in embedded resources...");
        }

        // Assembly reads and cache writes on a miss happen one caller at a time. The entry is
        // stored under the name exactly as the caller passed it.
        lock (cache)
        {
            if (ReadFromAssembly(sourceName, out var bytes) && bytes != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Updating cache entry {sourceName}");
                }

                cache[sourceName] = bytes;
                resourceData = bytes;
                return true;
            }

            // Nothing is cached on failure, so a later call for the same name searches the
            // assembly again.
            Log.Warn($"Failed to find associated resource for name {sourceName}");
            resourceData = null;
            return false;
        }
    }

    private bool ReadFromAssembly(string sourceName, out byte[] resourceData)
    {
        var resourceNamespace = GetType().Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate file name for the requested sound is prefixed with the namespace so it
        // can be compared with full manifest resource names.
        var searchPath = GetFileNamesWithExtensions(sourceName).Select(x => $"{resourceNamespace}.{x}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Possible paths: {searchPath.DumpToString()}");
        }

        string name = null;
        const StringComparison comparison = StringComparison.OrdinalIgnoreCase;
        // The break leaves only the inner loop, so the outer scan goes on over the remaining
        // resources. The last resource that matches any candidate is the one that gets read.
        foreach (var internalResourceName in ResourceNames)
        foreach (var target in searchPath)
        {
            if (!string.Equals(target, internalResourceName, comparison))
            {
                continue;
            }

            // A match that differs only in letter case is still accepted; the difference is only
            // logged.
            if (internalResourceName != target)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Internal resource name {internalResourceName} does not match case-insensitive query {target}");
                }
            }

            name = internalResourceName;
            break;
        }

        // A null name means no resource matched any candidate.
        if (string.IsNullOrEmpty(name))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource {sourceName} not found in assembly resources");
            }

            resourceData = default;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource found in assembly: {name}");
        }

        var resource = assembly.GetManifestResourceStream(name);
        if (resource == null)
        {
            // The resource list is fetched again only so it can be written to the debug log.
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Stream {name} not found in assembly, available resources: {availableResources.DumpToString()}");
            }

            resourceData = default;
            return false;
        }

        // The using block disposes the stream after the bytes are copied out.
        using (resource)
        {
            // The buffer is sized from the stream's reported length.
            var loadedBytes = new byte[resource.Length];
            resource.Read(loadedBytes, 0, loadedBytes.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Stream {name} has been successfully read from assembly, {loadedBytes.Length} bytes read, adding to cache cache");
            }

            resourceData = loadedBytes;
            return true;
        }
    }
}
