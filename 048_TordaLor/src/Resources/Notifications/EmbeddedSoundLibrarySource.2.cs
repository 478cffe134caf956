/*
 * Lists the sound libraries embedded as manifest resources in this assembly and returns their
 * bytes by name. The constructor filters the assembly's resource names once by the base class's
 * default extensions and publishes the extension-less names as a read-only observable collection.
 * Lookups first check a case-insensitive byte cache without locking. On a miss, they resolve and
 * read the resource under a lock on that cache, then store the result.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Read once when the type is first used and shared by every instance, so resources are never
    /// re-enumerated.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keyed by the name the caller requested, not the resolved resource name, and compared
    /// case-insensitively.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        Log.Debug("Found sound libraries: " + ResourceNames.DumpToString());
        var resourceNamespace = GetType().Namespace;
        var knownExtensions = GetDefaultSourceNames();
        // Each resource name loses the namespace prefix and its extension, so a resource named
        // after this namespace plus ".ding.wav" becomes "ding". It is kept only if its extension
        // matches a default source name, ignoring case.
        var librariesAvailable = ResourceNames
            .Select(x => new ResourceMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + ".", string.Empty))))
            .Where(x => knownExtensions.Any(e => string.Equals(e, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        sourceNames = new(new ObservableCollection<string>(librariesAvailable));
        Log.Debug($"Found sound libraries (resourceNameSpace: {resourceNamespace}): " + librariesAvailable.DumpToString());
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string resourceName, out byte[] data)
    {
        Log.Debug($"Trying to load sound library {resourceName}, current cache size: {cache.Count}");
        // This fast path takes no lock, which the concurrent dictionary allows.
        if (cache.TryGetValue(resourceName, out data))
        {
            Log.Debug($"Found cached sound library {resourceName}");
            return true;
        }
        Log.Debug($"Resolving sound library from current assembly ({resourceName})");
        // A miss loads the data under the cache lock, so concurrent misses read the assembly one
        // at a time.
        lock (cache)
        {
            // Fails both when no matching resource exists and when the loader returns null data.
            if (!TryLoadInternalSource(resourceName, out var cached) || cached == null)
            {
                Log.Warn($"Sound library was added to cache by another thread, using internal cache ({resourceName})");
                data = null;
                return false;
            }
            Log.Debug($"Loading sound library data from assembly {resourceName}");
            cache[resourceName] = cached;
            data = cached;
            return true;
        }
    }

    private bool TryLoadInternalSource(string resourceName, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceNamespace = GetType().Namespace;
        // Builds full manifest names by prefixing the namespace to each extension variant the base
        // class supplies for the requested name.
        var resourceNames = GetSourceNamesWithExtension(resourceName).Select(x => $"{resourceNamespace}.{x}").ToArray();
        Log.Debug($"Resolving resource name for {resourceName}. Supported extensions: " + resourceNames.DumpToString() + "...");
        string resourceNameToLoad = null;
        // The inner break leaves only the inner loop, so when several resources match, the last
        // one in the list is used.
        foreach (var name in ResourceNames)
        {
            foreach (var extension in resourceNames)
            {
                if (!string.Equals(extension, name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (name != extension)
                {
                    Log.Debug($"Known embedded sound library {name} does not match the case of requested resource name {extension}");
                }
                resourceNameToLoad = name;
                break;
            }
        }
        if (string.IsNullOrEmpty(resourceNameToLoad))
        {
            Log.Debug($"Resource {resourceName} was not found in internal storage");
            data = null;
            return false;
        }
        Log.Debug($"Resolved internal resource name is {resourceNameToLoad}, loading data...");
        var resourceStream = assembly.GetManifestResourceStream(resourceNameToLoad);
        // The resolved name came from the same assembly's list, and this path still logs every
        // available name to help diagnose a lookup failure.
        if (resourceStream == null)
        {
            var allNames = assembly.GetManifestResourceNames();
            Log.Debug($"Resource {resourceNameToLoad} not found, available names: " + allNames.DumpToString());
            data = null;
            return false;
        }
        using var stream = resourceStream;
        // The buffer is sized from the stream length, which assumes the manifest stream can be
        // seeked.
        var buffer = new byte[stream.Length];
        // ReSharper disable once MustUseReturnValue
        stream.Read(buffer, 0, buffer.Length);
        Log.Debug($"Loaded internal sound library {resourceNameToLoad} of length {buffer.Length}");
        data = buffer;
        return true;
    }
}
