/*
 * Exposes sound files embedded as manifest resources of the executing assembly under this class's
 * namespace as a named sound library. The constructor filters the resource names by supported
 * extension and publishes them, stripped of namespace prefix and extension, through SourceName.
 * TryToLoadSourceByName serves bytes from a case-insensitive cache. On a miss it calls
 * TryGetStreamByName, which qualifies candidate file names with the namespace, finds the matching
 * resource and reads it into a byte array that the caller then caches.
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

internal sealed class EmbeddedSoundLibrarySource : AbstractSoundLibrarySource, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Taken once per process; both the constructor and every lookup scan this list instead of
    /// querying the assembly again.
    /// </summary>
    private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNameReadOnly;
    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one entry; entries are only added, never
    /// removed.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> loadedData = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found the following resources:\n\t{ManifestResourceNames.DumpToString()}");
        }

        // A resource outside this namespace keeps its dotted name, because Replace finds nothing
        // to strip; only the last extension is removed.
        var prefix = GetType().Namespace;
        var extensions = GetSupportedExtensions();
        // Example: with prefix "TordaLor.Resources.Notifications", the resource
        // "TordaLor.Resources.Notifications.ding.wav" is listed as "ding".
        var sounds = ManifestResourceNames
            .Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(prefix + ".", string.Empty))
            })
            .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The list is fixed after construction; nothing adds to the wrapped collection later.
        sourceNameReadOnly = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sounds));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{prefix}] Mapped sounds:\n\t{sounds.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNameReadOnly;
    
    public override bool TryToLoadSourceByName(string sourceName, out byte[] data)
    {
        Log.Debug($"Searching file under name '{sourceName}' in {loadedData.Count} streams");

        // Cached data is read without taking the lock.
        if (loadedData.TryGetValue(sourceName, out data))
        {
            Log.Debug($"Returning already loaded data for {sourceName}");
            return true;
        }

        Log.Debug($"File under name '{sourceName}' was not loaded, loading from resources");
        // Resource loads run one at a time under this lock.
        lock (loadedData)
        {
            if (!TryGetStreamByName(sourceName, out var resourceData) || resourceData is null)
            {
                Log.Warn($"Failed to load resource stream by file name {sourceName}");
                data = null;
                return false;
            }

            Log.Debug($"Loaded {sourceName}");
            // The data is stored under the name as requested, so a later lookup in any casing hits
            // the cache.
            loadedData[sourceName] = resourceData;
            data = resourceData;
            return true;
        }
    }

    private bool TryGetStreamByName(string sourceName, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // For example, a candidate "ding.wav" becomes "TordaLor.Resources.Notifications.ding.wav",
        // which reverses the prefix stripping done in the constructor.
        var candidateNames = GetPossibleFileNames(sourceName)
            .Select(x => $"{GetType().Namespace}.{x}")
            .ToArray();
        Log.Debug($"Looking for resources: '{candidateNames.DumpToString()}'");
        var resourceName = (string?)null;
        foreach (var resource in ManifestResourceNames)
        {
            foreach (var revisedName in candidateNames)
            {
                // The comparison ignores case, so a resource whose casing differs still matches
                // and is logged below as a partial match.
                if (!string.Equals(revisedName, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (resource != revisedName)
                {
                    Log.Debug($"Partial match found: {resource} is {revisedName}");
                }

                resourceName = resource;
                // This break leaves only the candidate loop; the scan over resources goes on, so
                // if several resources match, the last one in manifest order is used.
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug($"Could not find stream with name '{sourceName}'");
            data = null;
            return false;
        }
            
        Log.Debug($"Found resource '{resourceName}'");
        var possibleStream = assembly.GetManifestResourceStream(resourceName);

        if (possibleStream == null)
        {
            // The names are fetched again only for this log message.
            var manifestResourceNames = assembly.GetManifestResourceNames();
            Log.Debug($"Failed to find resource {resourceName}, found:\n\t{manifestResourceNames.DumpToString()}");
            data = null;
            return false;
        }
            
        using (var stream = possibleStream)
        {
            // The buffer is sized to the stream's reported Length.
            var result = new byte[stream.Length];            
            stream.Read(result, 0, result.Length);
            Log.Debug($"Resource {resourceName} loaded to stream ({result.Length} bytes)");

            data = result;
            return true;
        }
    }
}
