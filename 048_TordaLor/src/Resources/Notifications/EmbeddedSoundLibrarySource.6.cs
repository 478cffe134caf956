/*
 * Exposes the sound files embedded in the executing assembly as a named sound library and loads
 * their bytes on demand. The constructor builds the name list once from the manifest resource
 * names, keeping only default extensions and stripping namespace and extension.
 * TryToLoadSourceByName checks a case-insensitive cache first. On a miss it takes a lock on the
 * cache and calls TryToLoadFromManifest, which matches alternate file names against the manifest
 * and reads the matching stream into a byte array that is then cached. Misses are not cached, so
 * repeated lookups of an unknown name rescan the manifest each time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys compare OrdinalIgnoreCase, so "ping" and "Ping" share one entry; the cache is read
    /// without the lock but written only inside it.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Captured once at type initialization; both the name listing and the manifest lookup scan
    /// this same array.
    /// </summary>
    private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resources: {ManifestResourceNames.DumpToString()}");
        }

        // Namespace of this class, used as the resource prefix to strip here and to prepend in
        // TryToLoadFromManifest.
        var namespacesToDrop = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Compared against Path.GetExtension of the full resource name, which includes the leading
        // dot, case-insensitively.
        ISet<string> extensionsNames = GetDefaultFileExtensions();
        // Strips the namespace and extension, e.g. "TordaLor.Resources.Notifications.Ping.wav"
        // becomes "Ping". Only resources whose extension is in the default set are listed.
        var sourceNames = ManifestResourceNames
            .Select(x => new EmbeddedResourceMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(namespacesToDrop + "." , string.Empty))))
            .Where(x => extensionsNames.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // Wraps a fresh collection that nothing else holds, so the listed names stay fixed after
        // construction.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Resources.{namespacesToDrop}.{sourceNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading sound resource named '{name}' from {cache.Count} cached resources");
        }

        // Lock-free fast path; a hit returns the stored array itself, so every caller of a name
        // shares one buffer.
        if (cache.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource {name} found in cache");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Cached object lookup for {name} resulted in miss, proceeding to loading resource from Assembly");
        }

        ConcurrentDictionary<string, byte[]> obj = cache;
        bool lockTaken = false;
        try
        {
            // The lockTaken flag lets the finally block release the monitor only if it was
            // actually acquired; manifest loads run one at a time.
            System.Threading.Monitor.Enter(obj, ref lockTaken);
            if (TryToLoadFromManifest(name, out var loaded) && loaded != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Resource '{name}' found in Assembly manifest, caching");
                }

                // The indexer overwrites rather than adds, so storing a name already present does
                // not throw.
                cache[name] = loaded;
                resource = loaded;
                return true;
            }

            // A failed lookup is only logged; nothing is cached for it.
            Log.Warn($"Can't find source with name '{name}' in resources");
            resource = null;
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(obj);
            }
        }

        return false;
    }

    private bool TryToLoadFromManifest(string name, out byte[] resource)
    {
        var prefix = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each alternate name gets the namespace prefix, e.g. "Ping.wav" becomes
        // "TordaLor.Resources.Notifications.Ping.wav".
        var candidates = GetAlternateFileNames(name).Select(x => prefix + "." + x).ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource candidates: {candidates.DumpToString()}, loading from manifest stream");
        }

        string resourceName = null;
        // The break leaves only the inner loop, so scanning continues and the last manifest name
        // matching any candidate is the one kept.
        foreach (var manifestResourceName in ManifestResourceNames)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(candidate, manifestResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Logs matches that differ only in case; the manifest's exact spelling is kept
                // because GetManifestResourceStream looks names up case-sensitively.
                if (manifestResourceName != candidate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Incoming resource '{manifestResourceName}' doesn't match the original '{candidate}' (though OrdinalIgnoreCase was enabled)");
                    }
                }

                resourceName = manifestResourceName;
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Can't find resource '{name}', aborting lookup from manifest");
            }

            resource = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Matching resource found: {resourceName}, loading from manifest stream");
        }

        var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            string[] manifestResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load stream for embedded resource {resourceName} from Assembly Manifest (resources: {manifestResourceNames.DumpToString()})");
            }

            resource = null;
            return false;
        }

        using (stream)
        {
            // Sized to the full stream length and filled with a single Read call.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Successfully loaded Assembly Manifest resource {resourceName} in the buffer of {buffer.Length} bytes");
            }

            resource = buffer;
            return true;
        }
    }
}
