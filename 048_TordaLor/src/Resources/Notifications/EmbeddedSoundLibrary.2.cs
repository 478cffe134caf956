/*
 * Exposes the sound files embedded in this assembly under this class's namespace as named sources,
 * and returns their bytes on request. The constructor builds the list of names once from the
 * assembly's manifest resource names. TryToLoadSourceByName first checks a case-insensitive cache
 * and, on a miss, resolves the name to a resource through TryLoadSourceFromResource under a lock.
 * Only successful loads are cached, so a missing sound is searched for again on every call.
 */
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

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per type and shared by the name list and every lookup, so both see the same set of
    /// resources.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// The case-insensitive comparer makes "ping" and "Ping" hit the same entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded resource names: {ResourceNames.DumpToString()}");
        }

        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetDefaultExtensions();

        // For a resource named "TordaLor.Resources.Notifications.Ping.wav", removing the namespace
        // prefix leaves "Ping.wav" and dropping the extension gives "Ping". The name is kept only
        // when the resource's extension matches one of GetDefaultExtensions, ignoring case.
        var query = from resourceName in ResourceNames
                    select new ResourceMapping<string, string>(
                        resourceName,
                        Path.GetFileNameWithoutExtension(resourceName.Replace(resourceNamespace + ".", string.Empty))) into mapping
                    where supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(mapping.InternalResourceName), StringComparison.OrdinalIgnoreCase))
                    select mapping.SourceName;
            
        var namesOfSounds = query.ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(namesOfSounds));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"All of resource names with prefix {resourceNamespace}: {namesOfSounds.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to get sound {name} from cache, currentCacheSize: {cache.Count}");
        }

        // This read takes no lock, so hits on already cached sounds never wait behind a load in
        // progress.
        if (cache.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found sound {name} in cache");
            }
            return true;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound {name} was not found in cache");
        }

        // Loads are serialized. A thread that missed while another was loading the same name
        // reloads it and overwrites the stored entry.
        lock (cache)
        {
            if (!TryLoadSourceFromResource($"{name}", out byte[] loaded) || loaded == null)
            {
                Log.Warn($"Failed to get sound from source {name}");
                data = default;
                return false;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Sound '{name}' has been located, caching it");
            }
            cache[name] = loaded;
            data = loaded;
            return true;
        }
    }

    private bool TryLoadSourceFromResource(string name, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        // Each alternative file name becomes a full resource name by adding this class's namespace
        // in front.
        var candidates = GetAlternativeFileNames(name).Select(fileName => $"{resourceNamespace}.{fileName}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Supported extensions: {candidates.DumpToString()} (for sound '{name}')");
        }
        var resourcePath = default(string);
        var supportedResources = ResourceNames;
        // The break only leaves the inner loop, so the scan goes on through all resources. If
        // several resources match, the last one in ResourceNames wins.
        foreach (var resource in supportedResources)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Only logs matches that differ from the candidate in letter case.
                if (resource != candidate && Log.IsDebugEnabled)
                {
                    Log.Debug($"Comparing resource {resource} with candidate {candidate} - MATCHED");
                }
                resourcePath = resource;
                break;
            }
        }
        if (string.IsNullOrEmpty(resourcePath))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to find embedded resource for {name}");
            }

            data = default;
            return false;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource path of sound '{name}' has been located: {resourcePath}, trying to load it");
        }

        // A null stream is reported as a failed load instead of throwing, so the caller can fall
        // through to its warning.
        using var stream = assembly.GetManifestResourceStream(resourcePath);
        if (stream is null)
        {
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load resource '{resourcePath}'. Available resources: {availableResources.DumpToString()}");
            }
            data = default;
            return false;
        }

        var buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource '{resourcePath}' was successfully loaded, length: {buffer.Length}");
        }
        data = buffer;
        return true;
    }
}
