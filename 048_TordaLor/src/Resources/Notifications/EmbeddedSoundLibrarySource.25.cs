/*
 * Exposes sound files embedded as manifest resources in the executing assembly and loads their
 * bytes on demand. The constructor publishes the resource names that carry a supported extension.
 * TryToLoadSourceByName checks a case-insensitive byte cache first. On a miss it takes a lock,
 * resolves the requested name to a resource through TryToGetCached, reads the stream and caches
 * the bytes.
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
    /// Read once when the type initializes. Both the constructor's listing and the lookup in
    /// TryToGetCached search this array instead of querying the assembly again.
    /// </summary>
    private static readonly string[] Resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceName;

    /// <summary>
    /// Keys compare case-insensitively, so "Ding" and "ding" share one entry. Each value is the
    /// complete resource content.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => "Enumerated resources:\n\t" + Resources.DumpToString());
        }
        var @namespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = GetSupportedExtensions();
        // Only resources whose name ends in a supported extension are listed, e.g. "ding.wav".
        var names = Resources
            .Select(x => new { SourceName = x, InternalResourceName = Path.GetFileNameWithoutExtension(x.Replace(@namespace + ".", string.Empty)) })
            .Where(x => extensions.Any(ext => string.Equals(ext, Path.GetExtension(x.SourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The inner ObservableCollection is not kept anywhere, so nothing in this class changes
        // the published list after construction.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));

        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"[{@namespace}] All available resources:\n\t{names.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] rawData)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"Loading embedded sound: {name}, cached items available: {cache.Count}");
        }
        // Lock-free fast path. A hit hands back the stored array itself, so every caller shares
        // the same buffer instance.
        if (cache.TryGetValue(name, out rawData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"Found cached sound file: {name}, no need to extract the resource");
            }
            return true;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"Sound [{name}] not found in cache -> reading....");
        }
        // Misses are serialized by locking on the dictionary instance, so only one resource stream
        // is read at a time.
        lock (cache)
        {
            if (!TryToGetCached(name, out var resource) || resource == null)
            {
                Log.Warn(() => $"Sound [{name}] is already in the cache");
                rawData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"Extracting sound resource [{name}]");
            }
            // Stored under the requested name rather than the resolved resource name, so only
            // later requests using that same name, in any case, hit the cache.
            cache[name] = resource;
            rawData = resource;
            return true;
        }
    }

    private bool TryToGetCached(string name, out byte[] rawData)
    {
        var @namespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate x from GetNameParts becomes namespace + "." + x, so it can be compared
        // directly with full manifest resource names.
        var namespaceStrings = GetNameParts(name)
            .Select(x => @namespace + "." + x)
            .ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"Resolving embedded resource: parts: {namespaceStrings.DumpToString()} to resource name");
        }
        var resourceName = default(string);
        // Every resource is scanned. The break only leaves the inner candidate loop, so if several
        // resources match, the last matching one in Resources wins.
        foreach (var part in Resources)
        {
            foreach (var namespaceString in namespaceStrings)
            {
                if (string.Equals(namespaceString, part, StringComparison.OrdinalIgnoreCase))
                {
                    // The match above ignores case; this exact comparison only decides whether to
                    // log that the casing differs.
                    if (part != namespaceString)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(() => $"Found {part} stream, requested as {namespaceString} (case differs)");
                        }
                    }
                    resourceName = part;
                    break;
                }
            }
        }
        // Still null here when no candidate matched any resource name.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"Couldn't convert sound '{name}' to a resource name - no embedded resource available");
            }
            rawData = null;
            return false;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"Preparing resource name ({resourceName}) for extraction");
        }
        var sound = assembly.GetManifestResourceStream(resourceName);
        if (sound == null)
        {
            var resources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"Failed to find resource by '{resourceName}', all resources: {resources.DumpToString()}");
            }
            rawData = null;
            return false;
        }

        // The using block disposes the stream on both the success and the failure paths that
        // follow.
        using (sound)
        {
            // The buffer is sized from the stream's reported length, so the whole resource is
            // requested in a single read.
            var buffer = new byte[sound.Length];
            sound.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"Loaded sound {resourceName}, {buffer.Length} bytes");
            }
            rawData = buffer;
            return true;
        }
    }
}
