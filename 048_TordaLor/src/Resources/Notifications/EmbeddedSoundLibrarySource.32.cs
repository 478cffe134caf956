/*
 * Serves notification sounds that are embedded as manifest resources in the executing assembly.
 * The constructor builds the list of sound names once from the static resource-name snapshot.
 * TryToLoadSourceByName checks a case-insensitive cache first. On a miss it loads the bytes under
 * a lock through TryToLoadFromManifest and keeps them for the life of the instance.
 * TryToLoadFromManifest expands a name into candidate resource names via the inherited
 * GetPossibleFileNames and matches them against the snapshot ignoring case.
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

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once per type and shared by all instances; both the name listing and the lookup in
    /// TryToLoadFromManifest search this array.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    /// <summary>
    /// Keys ignore case, so requests for "Ping" and "ping" hit the same cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> sounds = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceName;

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource names:\n{ResourceNames.DumpToString()}");
        }

        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var allowedExtensions = GetSupportedExtensions();
        // A sound name is the resource name with the namespace prefix and the extension removed,
        // e.g. "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only resources whose
        // extension is in GetSupportedExtensions are listed.
        var sourceNames = ResourceNames
            .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(namespaceName + ".", string.Empty)) })
            .Where(x => allowedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName).ToArray();
        
        // The inner ObservableCollection is not kept anywhere, so the exposed list is fixed after
        // construction.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"New instance of {namespaceName} created, sounds:\n{sourceNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        var result = false;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[RN_{name}] Loading source... cached sources: {sounds.Count}");
        }
        
        // Lock-free fast path: a cached sound is returned without touching the lock.
        if (sounds.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Source is present in cache: {name}");
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Cache miss for {name}, loading from disk");
        }

        // Loads are serialized on the cache object. The cache is not checked again here, so a
        // caller that missed while another was loading also reads the resource and replaces the
        // entry.
        lock (sounds)
        {
            if (TryToLoadFromManifest(name, out var loaded) && loaded != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Storing source in cache: {name}");
                }
                sounds[name] = loaded;
                data = loaded;
                result = true;
            }
            else
            {
                Log.Warn($"Failed to load source by name {name}");
                // Failures are not cached, so a later call for the same name tries the manifest
                // again.
                data = null;
                result = false;
            }
        }

        return result;
    }

    private bool TryToLoadFromManifest(string name, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each name from GetPossibleFileNames gets the namespace prefix, e.g. "ping.wav" becomes
        // "TordaLor.Resources.Notifications.ping.wav", matching how resources were named in the
        // constructor.
        var candidates = GetPossibleFileNames(name).Select(x => $"{namespaceName}.{x}").ToArray();
        
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Possible resource names: {candidates.DumpToString()}");
        }

        string resourceName = null;
        // The break leaves only the inner loop, so scanning continues over all resources and the
        // last resource that matches any candidate is the one used.
        foreach (var option in ResourceNames)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(option, candidate, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Matching already ignores case; this exact comparison only decides whether to log
                // the casing difference.
                if (option != candidate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Found resource {option} with different casing, expected {candidate}");
                    }
                }
                resourceName = option;
                break;
            }
        }

        // Null here means no resource matched any candidate.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[RN_{name}] Failed to find resource name");
            }
            data = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found proper resource name: {resourceName}");
        }
        var manifestResourceStream = assembly.GetManifestResourceStream(resourceName);
        if (manifestResourceStream == null)
        {
            var resourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load resource {resourceName} from manifest. All available resources:\n{resourceNames.DumpToString()}");
            }
            data = null;
            return false;
        }

        using (var ms = manifestResourceStream)
        {
            // The buffer is sized from the stream's Length, so the whole resource is copied into
            // an array of exactly that size.
            var array = new byte[ms.Length];
            ms.Read(array, 0, array.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded {resourceName} source, result: {array.Length} bytes");
            }
                    
            data = array;
            return true;
        }
    }
}
