/*
 * Exposes sound files embedded as manifest resources under this class's namespace as named sound
 * sources, and loads their bytes on demand. The constructor scans the resource names once and
 * keeps those with a supported extension. It publishes their file-name stems as a read-only
 * collection. TryToLoadSourceByName checks a case-insensitive cache first, then under a lock asks
 * TryToLoadResourceByName to find a matching resource and read it into a byte array. Only
 * successful loads are cached, so a failed name is searched again on every call.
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

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keyed ignoring case, so "Ping" and "ping" share one entry; the same instance is also the
    /// lock object for loads.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cached = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Read once per process and shared by all instances; both the constructor and each lookup scan
    /// this list.
    /// </summary>
    private static readonly string[] AllResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug("All embedded types: " + AllResourceNames.DumpToString());

        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();

        // For example, "TordaLor.Resources.Notifications.ping.wav" is listed as "ping". Replace
        // removes every occurrence of the namespace prefix, not only the leading one.
        var detected = AllResourceNames
            .Select(x => new
            {
                InternalResourceName = x, 
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(namespaceName + ".", string.Empty))
            })
            .Where(x => supportedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The backing ObservableCollection is not kept anywhere else, so the published list cannot
        // change after construction.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(detected));
        if (Log.IsDebugEnabled) Log.Debug("Detected embedded sound sources in namespace " + namespaceName + ": " + detected.DumpToString());
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string somewhere, out byte[] data)
    {
        if (Log.IsDebugEnabled) Log.Debug($"Trying to load embedded sound resource {somewhere} (cache size: {cached.Count})");

        // Lock-free fast path; a miss falls through to the locked load below.
        if (cached.TryGetValue(somewhere, out data))
        {
            if (Log.IsDebugEnabled) Log.Debug("Found in cache: " + somewhere);

            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug("Object [" + somewhere + "] is missing from cache, loading it");

        // Loads run one at a time, but the cache is not checked again inside the lock, so threads
        // that missed together each read the resource and the last write stays.
        lock (cached)
        {
            // A null buffer is treated as a failure, so null is never stored in the cache.
            if (!TryToLoadResourceByName(somewhere, out var resourceData) || resourceData == null)
            {
                Log.Warn("Object already in the cache (probably added by another thread): " + somewhere);
                data = null;
                return false;
            }

            if (Log.IsDebugEnabled) Log.Debug("Detected actual resource URI: " + somewhere);

            cached[somewhere] = resourceData;
            data = resourceData;

            return true;
        }
    }

    private bool TryToLoadResourceByName(string somewhere, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;

        // Holds full resource names rather than extensions: a candidate "ping.wav" becomes
        // "TordaLor.Resources.Notifications.ping.wav".
        var supportedExtensions = GetFileNamesWithExtensions(somewhere).Select(x => $"{namespaceName}.{x}").ToArray();

        if (Log.IsDebugEnabled) Log.Debug("Detecting potential resource extensions: " + supportedExtensions.DumpToString() + "...");

        string foundFileName = null;
        foreach (var allElement in AllResourceNames)
        {
            foreach (var extension in supportedExtensions)
            {
                // Matching ignores case, so a request may differ in case from the stored resource
                // name; the log below fires only when it does.
                if (string.Equals(allElement, extension, StringComparison.OrdinalIgnoreCase))
                {
                    if (allElement != extension)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Allowing case insensitive search (search item [{allElement}], found item [{extension}])");
                    }
                    foundFileName = allElement;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(foundFileName))
        {
            if (Log.IsDebugEnabled) Log.Debug("Can't detect actual resource URI for " + somewhere + " in embedded resources");
            data = null;
            return false;
        }
            
        if (Log.IsDebugEnabled) Log.Debug("Detected resource value: " + foundFileName + "...");

        // Returns null when no resource has this name, which is handled as a failed load.
        var sourceStream = assembly.GetManifestResourceStream(foundFileName);
        if (sourceStream == null)
        {
            var names = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Failed to load manifest resource {foundFileName}, all resources: {names.DumpToString()}");
            data = null;
            return false;
        }

        using (sourceStream)
        {
            // The buffer is sized from the stream's Length, so the whole resource is held in
            // memory at once.
            var buffer = new byte[sourceStream.Length];
            sourceStream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled) Log.Debug($"Successfully extracted resource {foundFileName} to a buffer of size {buffer.Length}");
            data = buffer;
            return true;
        }
    }
}
