/*
 * Serves notification sounds embedded as manifest resources in the executing assembly, exposing
 * their short names and loading their bytes on demand. The static constructor takes one snapshot
 * of all resource names. The instance constructor filters that snapshot by the supported
 * extensions to build the name list. TryToLoadSourceByName checks a case-insensitive cache first;
 * on a miss it resolves the name under a lock through TryToLoadResource, reads the whole resource
 * and stores the bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
// ReSharper disable InconsistentNaming

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log;
    private static readonly string[] EmbeddedResourceNames;
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one entry; entries are added but never removed.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    static EmbeddedSoundLibrarySource()
    {
        Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
        // Taken once per type; name matching in TryToLoadResource uses this snapshot rather than
        // querying the assembly again.
        EmbeddedResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    }

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Available embedded resources: " + EmbeddedResourceNames.DumpToString());
        }

        // The namespace is the prefix removed from resource names. For example,
        // "TordaLor.Resources.Notifications.ding.wav" becomes the name "ding".
        var assemblyName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // Replace strips the namespace prefix wherever it occurs, and a resource survives only if
        // its extension equals a supported one ignoring case, so resources with other extensions
        // never appear in SourceName.
        var validResourceNames = EmbeddedResourceNames.Select(
                x => new
                {
                    InternalResourceName = x,
                    SourceName = Path.GetFileNameWithoutExtension(x.Replace(assemblyName + ".", string.Empty)),
                })
            .Where(x => supportedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The wrapped collection is not changed after construction, so the list stays fixed for
        // this instance's lifetime.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(validResourceNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Available sound resources matching pattern '" + assemblyName + "': " + validResourceNames.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to load data for {name} [cache: {cache.Count}]");
        }

        // This cache read takes no lock; only misses go on to the locked load below.
        if (cache.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Serving cached data for " + name);
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug("Data for " + name + " is not cached, loading it");
        }

        var result = false;
        // The lock serializes loads, but the cache is not checked again inside it, so a caller
        // that waited here loads the resource again and overwrites the entry.
        lock (cache)
        {
            // Failures are not cached, so each later call for an unknown name repeats the full
            // lookup.
            if (!TryToLoadResource(name, out var cachedData) || (cachedData == null))
            {
                Log.Warn("Unable to load internal sound resource for " + name);
                data = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug("Saving new data for " + name);
            }

            cache[name] = cachedData;

            data = cachedData;
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Builds candidate resource names from the requested name, matches them against the snapshot
    /// ignoring case, and reads the first matched resource fully into a new array.
    /// </summary>
    private bool TryToLoadResource(string name, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();

        // Each candidate name is prefixed with the namespace plus ".".
        var possibleEmbeddedResources = GetFileNamesWithExtensions(name).Select(x => $"{typeof(EmbeddedSoundLibrarySource).Namespace}.{x}").ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug("Possible resource names for sound: '" + possibleEmbeddedResources.DumpToString() + "'");
        }

        string resourceName = null;
        var availableResourceNames = EmbeddedResourceNames;
        // The break leaves only the inner loop, so scanning continues and the last available name
        // that matches any candidate wins.
        for (var index = 0; index < availableResourceNames.Length; index++)
        {
            var availableResourceName = availableResourceNames[index];
            foreach (var possibleResourceName in possibleEmbeddedResources)
            {
                if (string.Equals(possibleResourceName, availableResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (availableResourceName != possibleResourceName)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Available resource '{availableResourceName}' mismatch '{possibleResourceName}', using it");
                        }
                    }

                    // The name as stored in the manifest is kept, not the candidate spelling, so
                    // the stream lookup below uses the exact stored casing.
                    resourceName = availableResourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Invalid resource name '" + name + "'");
            }

            data = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug("Using resource '" + resourceName + "'");
        }

        using var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Unable to find internal resource '{resourceName}' among available resource names: {availableResources.DumpToString()}");
            }

            data = null;
            return false;
        }

        // The buffer is sized to the full stream length and filled by a single Read call.
        var dt = new byte[stream.Length];
        stream.Read(dt, 0, dt.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource '{resourceName}' content successfully loaded to byte[{dt.Length}]");
        }

        data = dt;
        return true;
    }
}
