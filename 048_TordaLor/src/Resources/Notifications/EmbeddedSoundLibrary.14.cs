/*
 * Exposes sound files embedded as manifest resources in the executing assembly, listing them by
 * name and loading their bytes on demand. The constructor builds the visible source names from
 * resources whose extension is supported, by stripping this class's namespace prefix and the
 * extension. TryToLoadSourceByName checks a case-insensitive cache first. On a miss it resolves
 * candidate resource names under a lock, reads the whole stream and caches the bytes. Failed
 * lookups are not cached, so they are retried on every request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Audio.Services;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per type; both the constructor and each lookup search this array instead of asking
    /// the assembly again.
    /// </summary>
    private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    /// <summary>
    /// Keys compare ignoring case, so requests for "Alert" and "alert" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedSounds = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceNames;


    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled) Log.Debug("Manifest resource names: " + ManifestResourceNames.DumpToString());
        var prefix = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // The extension filter tests the full resource name, while the listed name drops prefix
        // and extension. For example, "TordaLor.Resources.Notifications.ding.wav" is listed as
        // "ding" when ".wav" is supported.
        var resourceNames = ManifestResourceNames
            .Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(prefix + ".", string.Empty))
            }).Where(x => supportedExtensions.Any(ext=> string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase))).Select(x => x.SourceName)
            .ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(resourceNames));
        if (Log.IsDebugEnabled) Log.Debug($"[{prefix}] Supported sources: " + resourceNames.DumpToString());
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string soundName, out byte[] data)
    {
        var result = default(bool);
        if (Log.IsDebugEnabled) Log.Debug($"Requested sound [{soundName}], cached data size = {cachedSounds.Count}");
        // Lock-free fast path; reads on the concurrent dictionary need no outer lock.
        if (cachedSounds.TryGetValue(soundName, out data))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Found cached sound data: {soundName}");
            return true;
        }
        if (Log.IsDebugEnabled) Log.Debug($"Loading sound data by name: {soundName}...");
        // Locking on the cache instance means only one thread at a time reads a resource from the
        // assembly.
        lock (cachedSounds)
        {
            // A null payload counts as a failure, so null is never stored in the cache.
            if (!TryToLoadSourceByNameInternal(soundName, out data) || data == null)
            {
                Log.Warn($"Could not find data by name: {soundName}");
                data = null;
                return false;
            }
            if (Log.IsDebugEnabled) Log.Debug($"Caching sound {soundName} data...");
            cachedSounds[soundName] = data;
            result = true;
        }
        return result;
    }

    private bool TryToLoadSourceByNameInternal(string soundName, out byte[] data)
    {
        var result = default(bool);
        var assembly = Assembly.GetExecutingAssembly();

        // Each candidate from the base class is qualified with this type's namespace so it can
        // match a full manifest resource name.
        string[] resourceNames = GetExtensionsFor(soundName)
            .Select(x => $"{GetType().Namespace}.{x}")
            .ToArray();

        if (Log.IsDebugEnabled) Log.Debug($"Built resource names: [{resourceNames.DumpToString()}] - will lookup for first available in resources");

        var resourceName = default(string);
        // The break leaves only the inner loop, so the outer loop keeps scanning and the last
        // manifest name that matches any candidate wins.
        foreach (var name in ManifestResourceNames)
            foreach (var internalName in resourceNames)
                if (string.Equals(name, internalName, StringComparison.OrdinalIgnoreCase))
                {
                    if (internalName != name)
                        if (Log.IsDebugEnabled) Log.Debug($"Sound name {internalName} matches with existing resource {name}");
                    resourceName = name;
                    break;
                }
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Could not find a resource by names [{soundName}]");
            data = null;
            return false;
        }
        if (Log.IsDebugEnabled) Log.Debug($"Trying to load resource {resourceName}");
        // Returns null when no resource has that exact name; that case is reported as not found
        // rather than thrown.
        var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            var allResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Resource {resourceName} was not found, here's a complete list: [{allResourceNames.DumpToString()}]");
            data = null;
            return false;
        }
        using (stream)
        {
            // The buffer is sized to the full stream length, and the stream is disposed once the
            // read finishes.
            var soundData = new byte[stream.Length];
            stream.Read(soundData, 0, soundData.Length);
            if (Log.IsDebugEnabled) Log.Debug($"Read resource {resourceName}, size: {soundData.Length}");
            data = soundData;
            result = true;
        }
        return result;
    }
}
