/*
 * Exposes sound files embedded as manifest resources under this class's namespace as a named sound
 * library. The constructor filters the assembly's resource names by the supported extensions and
 * publishes them with the namespace prefix and extension stripped. TryToLoadSourceByName first
 * checks a case-insensitive byte cache. On a miss it loads under a lock through
 * TryLoadResourceByNameInternal, which matches candidate file names against the resource list and
 * reads the whole stream into the cache.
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

internal sealed class EmbeddedSoundLibrary : DirectorySoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per process and shared by the constructor's name listing and every later lookup.
    /// </summary>
    private static readonly string[] AllResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" resolve to the same cached bytes.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled) Log.Debug($"All embedded resources in the namespace:\n\t{AllResourceNames.DumpToString()}");

        var baseNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedFormats = GetSupportedExtensions();
        var data = AllResourceNames
                  .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{baseNamespace}.", string.Empty))})
                  .Where(x => supportedFormats.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                  .Select(x => x.SourceName)
                  .ToArray();

        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(data));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found resources in namespace {baseNamespace}: {data.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        var result = false;
        
        if (Log.IsDebugEnabled) Log.Debug($"Cache state - loading [{name}], current cache state: {resourceCache.Count} items");
        // This hit path runs without the lock and returns the cached array itself, so every caller
        // of a name shares one buffer.
        if (resourceCache.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Got audio resource from cache  {name}");
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Acquiring lock for resource [{name}]");
        // The lock lets only one load run at a time, across all names.
        lock (resourceCache)
        {
            if (TryLoadResourceByNameInternal(name, out var resourceData) && resourceData != null)
            {
                if (Log.IsDebugEnabled) Log.Debug($"Got audio resource, adding entry to resource cache: {name}");
                resourceCache[name] = resourceData;
                data = resourceData;
                result = true;
            }
            else
            {
                // Failures are not cached, so each later request for the same name searches and
                // reads again.
                Log.Warn($"Failed to load audio resource {name}");
                data = null;
                result = false;
            }
        }

        return result;
    }

    private bool TryLoadResourceByNameInternal(string name, out byte[] data)
    {
        var baseNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Candidate file names come from the base class and get the namespace prefix, so they
        // compare directly with full manifest resource names.
        var allPossibleResourcePaths = GetPossibleFileNames(name).Select(x => $"{baseNamespace}.{x}").ToArray();
        if (Log.IsDebugEnabled) Log.Debug($"Possible names for requested sound: [{allPossibleResourcePaths.DumpToString()}]");
        string resourcePath = null;
        // The break leaves only the inner loop, so the outer scan continues. If several resources
        // match, the last one in AllResourceNames wins.
        foreach (var possibleLoc in AllResourceNames)
        {
            foreach (var possibleName in allPossibleResourcePaths)
            {
                if (string.Equals(possibleName, possibleLoc, StringComparison.OrdinalIgnoreCase))
                {
                    // Only logs when the match differed in letter case.
                    if (possibleLoc != possibleName)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Found possible embedded  resource location: {possibleLoc} - {possibleName}");
                    }
                    resourcePath = possibleLoc;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourcePath))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Failed to find resource with name {name}");
            data = null;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Loading resource by name [{resourcePath}]");
        // The stored resource name, with its exact case, is used here rather than the requested
        // spelling.
        var resourceStream = assembly.GetManifestResourceStream(resourcePath);
        if (resourceStream == null)
        {
            var resourcesInAssembly = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Failed to load resource stream: {resourcePath}\nResources in assembly: {resourcesInAssembly.DumpToString()}");
            data = null;
            return false;
        }

        // The stream is disposed once the bytes are read.
        using var stream = resourceStream;
        // The buffer is sized to the full stream length, so a 1024-byte resource gets a 1024-byte
        // array.
        var result = new byte[stream.Length];
        stream.Read(result, 0, result.Length);
        if (Log.IsDebugEnabled) Log.Debug($"Loaded {resourcePath}, {result.Length} bytes");
        data = result;

        return true;
    }
}
