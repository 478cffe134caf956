/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named sound
 * library, and loads their bytes on demand with caching. The constructor filters the assembly's
 * resource names by the base class's supported extensions. It then removes this class's namespace
 * followed by a dot, plus the extension, to form the published names. TryToLoadSourceByName first
 * checks a case-insensitive cache. On a miss it resolves the name under a lock through
 * TryToLoadResource and stores the bytes. Both paths share the static resource-name list.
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
    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded resources list: {(ResNames as string[]).DumpToString()}");
        }

        var notificationsNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var fileExtensions = GetSupportedFileExtensions();
        // For example, "TordaLor.Resources.Notifications.ding.wav" becomes "ding", but only if the
        // supported extensions include ".wav". Extensions are matched case-insensitively, and
        // resources with any other extension are dropped.
        var supportedResources = ResNames
            .Select(
                x => new
                {
                    InternalResourceName = x,
                    SourceName = Path.GetFileNameWithoutExtension(x.Replace(notificationsNamespace + ".", string.Empty)),
                }
            )
            .Where(x => fileExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The names are fixed here, and nothing in this class changes them afterwards.
        supportedSoundNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(supportedResources));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{notificationsNamespace}] initialized, available embedded resources: {supportedResources.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => supportedSoundNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        var result = false;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(TryToLoadSourceByName)}] Request to load resource {name}, cache size: {internalCache.Count}");
        }

        // This fast path takes no lock, because the concurrent dictionary allows lock-free reads.
        // Its comparer makes "Ding" and "ding" hit the same entry.
        if (internalCache.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(TryToLoadSourceByName)}] Got resource from cache: {name}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(TryToLoadSourceByName)}] Resource {name} not found in cache, loading...");
        }

        // Loads run one at a time under a lock on the cache. A failed load returns false with a
        // null resource and caches nothing, so a later call for the same name tries again.
        lock (internalCache)
        {
            if (!TryToLoadResource(name, out var loadedResource) || loadedResource == null)
            {
                Log.Warn($"[{nameof(TryToLoadSourceByName)}] Resource found in cache after lock was taken out: {name}");
                result = false;
                resource = null;
                return result;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(TryToLoadSourceByName)}] Resource not exists in cache, performing loading: {name}");
            }

            internalCache[name] = loadedResource;
            resource = loadedResource;
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Prefixes the namespace to each candidate file name from GetSupportedFileNames and compares
    /// the results case-insensitively with the assembly's resource names. The break only leaves the
    /// inner loop, so the outer loop keeps scanning. If several resources match, the last one in
    /// resource-name order wins.
    /// </summary>
    private bool TryToLoadResource(string name, out byte[] resource)
    {
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        var availableResources = GetSupportedFileNames(name)
            .Select(nms => $"{resourceNamespace}.{nms}")
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(TryToLoadResource)}] looking for resource among {availableResources.DumpToString()}");
        }

        string foundResourceName = null;
        var resourceNames = ResNames;
        foreach (var rsrc in resourceNames)
        {
            foreach (var resName in availableResources)
            {
                if (!string.Equals(resName, rsrc, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The assembly's own spelling (rsrc) is what gets stored, since the manifest
                // stream lookup uses the exact name.
                if (rsrc != resName)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{nameof(TryToLoadResource)}] Requested assembly resource {rsrc}, trimmed {resName}");
                    }
                }

                foundResourceName = rsrc;
                break;
            }
        }

        if (string.IsNullOrEmpty(foundResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(TryToLoadResource)}] Searched {name}, no result");
            }

            resource = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(TryToLoadResource)}] found internalResourceName: {foundResourceName}");
        }

        // The using declaration disposes the stream when the method returns, on every path below.
        using var manifestResourceStream = assembly.GetManifestResourceStream(foundResourceName);
        if (manifestResourceStream == null)
        {
            // Re-reads the resource names only to list them in the debug message; this local hides
            // the static field.
            var ResNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(TryToLoadResource)}] Could not get sound {foundResourceName} from assembly resource, available resource(s): {(ResNames as string[]).DumpToString()}");
            }

            resource = null;
            return false;
        }

        // The buffer is sized from the stream's Length and filled by one Read call.
        resource = new byte[manifestResourceStream.Length];
        manifestResourceStream.Read(resource, 0, resource.Length);

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(TryToLoadResource)}] loaded sound {foundResourceName} content (byte[]), content length {resource.Length}");
        }

        return true;
    }

    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    private readonly ReadOnlyObservableCollection<string> supportedSoundNames;
    /// <summary>
    /// Keyed by the requested name, not the resolved resource name, and compared ignoring case.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> internalCache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Read once when the type initializes and shared by every instance, both in the constructor
    /// filter and in TryToLoadResource.
    /// </summary>
    private static readonly string[] ResNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
}
