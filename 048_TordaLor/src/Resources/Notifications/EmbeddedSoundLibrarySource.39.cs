/*
 * Offers sound resources embedded in the executing assembly as a named sound library and loads
 * their bytes on demand. The constructor filters the manifest resource names by the base class's
 * supported extensions and turns each match into a short display name. TryToLoadSourceByName first
 * checks a case-insensitive cache. On a miss it calls TryLoadEmbeddedResource under a lock, which
 * matches candidate file names against the same manifest list and reads the whole stream.
 * Successful loads are cached and failures are not. The static resource list is shared by both
 * paths.
 */
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Audio.Services;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Read once when the type is initialised; the constructor's filtering and every later lookup
    /// scan this same array rather than querying the assembly again.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys compare case-insensitively, so "Ping" and "ping" hit the same cached bytes.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Embedded resources: {ResourceNames.DumpToString()}");
        }
        var rootNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensionFilters = GetSupportedExtensions();
        // Each manifest name has the "{rootNamespace}." prefix removed before its extension is
        // dropped, so "TordaLor.Resources.Notifications.ping.wav" is offered as "ping". The
        // extension test runs on the full resource name and compares case-insensitively.
        var names = ResourceNames
            .Select(resourceName => new ResourceNameMapping<string, string>(resourceName, Path.GetFileNameWithoutExtension(resourceName.Replace($@"{rootNamespace}.", string.Empty))))
            .Where(resource => extensionFilters.Any(extension => string.Equals(extension, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(resource => resource.SourceName)
            .ToArray();
        // Built once from the filtered names; nothing in this class adds to or removes from it
        // afterwards.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Embedded resources for {rootNamespace}: {names.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceBytes)
    {
        bool result;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Loading {name} from embedded resources, cached entries: {resourceCache.Count}");
        }
        // Lock-free fast path: a cached name returns without taking the lock.
        if (resourceCache.TryGetValue(name, out resourceBytes))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Cached entry: {name}");
            }
            return true;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Loading {name} from embedded resources...");
        }
        // Loading and storing run under a lock on the cache object, so only one thread reads a
        // resource stream at a time.
        lock (resourceCache)
        {
            byte[]? loaded;
            if (TryLoadEmbeddedResource(name, out loaded) && loaded != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Caching resource {name}");
                }
                // The indexer overwrites any existing entry for the same name rather than
                // throwing.
                resourceCache[name] = loaded;
                result = true;
                resourceBytes = loaded;
            }
            else
            {
                // Failures are not cached, so each later call for this name repeats the full
                // lookup.
                Log.Warn($@"Failed to load resource {name}");
                result = false;
                resourceBytes = null;
            }
        }
        return result;
    }

    private bool TryLoadEmbeddedResource(string name, out byte[]? resourceBytes)
    {
        var rootNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate gets the namespace prefix back. If GetFileNamesWithExtensions yields
        // "ping.wav", the candidate becomes "TordaLor.Resources.Notifications.ping.wav", matching
        // the constructor's mapping in reverse.
        var candidates = GetFileNamesWithExtensions(name).Select(candidate => $@"{rootNamespace}.{candidate}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Resource extensions: {candidates.DumpToString()}");
        }
        string? resourceName = null;
        // The break leaves only the inner loop, so the scan continues over the remaining resource
        // names and a later match replaces an earlier one.
        foreach (var existing in ResourceNames)
        {
            foreach (var candidate in candidates)
            {
                if (string.Equals(candidate, existing, StringComparison.OrdinalIgnoreCase))
                {
                    // Logs only when the match differs in letter case from the requested
                    // candidate.
                    if (existing != candidate && Log.IsDebugEnabled)
                    {
                        Log.Debug($@"Found resource {existing}/{candidate}");
                    }
                    resourceName = existing;
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug($@"{name} not found in resources, trying external file...");
            resourceBytes = null;
            return false;
        }
        // The lambda overload defers building the message until the logger asks for it.
        Log.Debug(() => $@"Resource name for {name} => {resourceName}");
        var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            var allResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Failed to get resource stream by name: {resourceName}, all resources: {allResources.DumpToString()}");
            }
            resourceBytes = null;
            return false;
        }
        using var resourceStream = stream;
        // The buffer is sized to the full stream length so the whole resource is returned as one
        // array.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Successfully loaded resource {resourceName}, length: {buffer.Length}");
        }
        resourceBytes = buffer;
        return true;
    }
}
