/*
 * Exposes sound files embedded as manifest resources of the executing assembly as a library of
 * named sounds whose bytes are cached. The constructor keeps the resource names whose extension is
 * supported and turns each into a short name by removing the namespace prefix and the extension. A
 * load checks the cache first, then under a lock looks for the namespace-prefixed name with each
 * candidate extension, reads the whole stream and caches the bytes.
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
    /// Captured once per type and used both to build the name list and to search for a resource at
    /// load time.
    /// </summary>
    private static readonly string[] KnownResourceNames = Assembly.GetExecutingAssembly()
       .GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceNames;

    /// <summary>
    /// Keys compare without regard to case, so requests for "Alert" and "alert" share one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundCache = new(
        StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        var defaultNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = GetSupportedExtensions();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Raw manifest of embedded resources: {KnownResourceNames.DumpToString()}");
        }

        // Example: "TordaLor.Resources.Notifications.ding.wav" becomes "ding" if ".wav" is a
        // supported extension, while an unsupported extension drops the resource from the list.
        var soundNames = KnownResourceNames.Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{defaultNamespace}.", string.Empty))
            })
           .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
           .Select(x => x.SourceName)
           .ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundNames));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded sound names, ns: {defaultNamespace}, names: {soundNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string soundName, out byte[] soundContent)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Requested sound {soundName}, cache size: {soundCache.Count}");
        }

        // Fast path without taking the lock, since ConcurrentDictionary reads are thread-safe.
        if (soundCache.TryGetValue(soundName, out soundContent))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found in cache: {soundName}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"No sound {soundName} in cache, reading from manifest resources");
        }

        // Manifest reads and cache writes happen one caller at a time.
        lock (soundCache)
        {
            if (TryToLoadFromManifest(soundName, out soundContent) && soundContent != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Storing loaded sound {soundName}");
                }

                // Only successful, non-null loads are cached, so a failed name is searched again
                // on every request.
                soundCache[soundName] = soundContent;
                return true;
            }

            Log.Warn($"Failed to read embedded sound {soundName}");
            soundContent = null;
            return false;
        }
    }

    private bool TryToLoadFromManifest(string soundName, out byte[] soundContent)
    {
        var coreAssembly = Assembly.GetExecutingAssembly();
        var defaultNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each candidate is prefixed with the namespace plus ".", so a candidate "x.wav"
        // becomes "<namespace>.x.wav".
        var allowedExtensions = GetFileNamesWithExtensions(soundName)
           .Select(x => $"{defaultNamespace}.{x}")
           .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Looking for sound with all possible extensions: {allowedExtensions.DumpToString()}");
        }

        string foundName = null;
        // The break leaves only the inner loop, so the scan goes on through every resource and the
        // last matching one in manifest order is used.
        foreach (var knownResource in KnownResourceNames)
        {
            foreach (var expectedName in allowedExtensions)
            {
                if (!string.Equals(knownResource, expectedName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // A match is found regardless of case, and a difference in casing is only logged.
                if (knownResource != expectedName)
                {
                    Log.Debug($"Found name {knownResource} instead of {expectedName}, ignoring case");
                }

                foundName = knownResource;
                break;
            }
        }

        if (string.IsNullOrEmpty(foundName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Cannot read embedded sound {soundName}");
            }

            soundContent = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found target sound: {foundName}");
        }

        using var resource = coreAssembly.GetManifestResourceStream(foundName);
        // The stream can be null even when the name came from the manifest list; the current names
        // are logged to help diagnose the miss.
        if (resource is null)
        {
            var availableResourceNames = coreAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to read embedded sound resource: {foundName}, known resource names: {availableResourceNames.DumpToString()}");
            }

            soundContent = null;
            return false;
        }

        // The buffer is sized from the stream's full Length and filled with a single Read call.
        var dataBuffer = new byte[resource.Length];
        resource.Read(dataBuffer, 0, dataBuffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Retrieved binary resource {foundName}, file size: {dataBuffer.Length}");
        }

        soundContent = dataBuffer;
        return true;
    }
}
