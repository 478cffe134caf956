/*
 * Serves sound files embedded in the executing assembly as manifest resources. The constructor
 * builds the list of playable names once, keeping resources with a known extension and stripping
 * the namespace-plus-".Sounds." prefix and the extension. Loading by name first checks a
 * case-insensitive byte cache. On a miss it takes a lock on the cache, expands the name through
 * PrepareFileNames, matches the candidates against the resource names ignoring case, reads the
 * whole stream and stores the bytes. Failed lookups are not cached, so each retry searches again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per process and shared by every instance; it feeds both the listing in the
    /// constructor and the lookup in TryReadFile.
    /// </summary>
    private static readonly string[] resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// OrdinalIgnoreCase lets "Ding" and "ding" share one cached buffer.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded resources names: {resourceNames.DumpToString()}");
        }

        var prefix = typeof(EmbeddedSoundLibrary).Namespace;
        var knownExtensions = GetKnownExtensions();
        // For example, "TordaLor.Resources.Notifications.Sounds.ping.wav" becomes "ping.wav" after
        // Replace and "ping" after the extension is dropped. The extension filter checks the full
        // internal name, so only resources with a known extension are listed.
        var preparedInputs = resourceNames
            .Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(prefix + ".Sounds.", string.Empty))
            })
            .Where(x => knownExtensions.Any(e => string.Equals(e, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName).ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(preparedInputs));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Prefix: {prefix}, prepared list of embedded audio resources names: {preparedInputs.DumpToString()}");
        }
    }

    [NotNull]
    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string frame, out byte[] buffer)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{frame} -  cache size: {cache.Count}");
        }

        // This fast path runs without the lock, so repeated loads of a cached sound skip the
        // resource search entirely.
        if (cache.TryGetValue(frame, out buffer))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Returning value from cache for {frame}");
            }

            return true;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Coalescing lock entering, key: {frame}");
        }

        // Misses are handled one at a time; the cache is not checked again inside the lock, so a
        // value read here overwrites any entry stored in the meantime.
        lock (cache)
        {
            if (TryReadFile(frame, out var res) && res is not null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Updating cache value for: {frame}");
                }

                cache[frame] = res;
                buffer = res;

                return true;
            }

            Log.Warn($"File not found: {frame}");
            // Nothing is cached on failure, so the next call for this name repeats the full
            // search.
            buffer = null;
            return false;
        }
    }

    private bool TryReadFile(string frame, out byte[] buffer)
    {
        var myAssembly = Assembly.GetExecutingAssembly();
        var prefix = typeof(EmbeddedSoundLibrary).Namespace;
        var genericResourceNames = PrepareFileNames(frame).Select(x => $"{prefix}.Sounds.{x}").ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Generic resource names: {genericResourceNames.DumpToString()}");
        }

        var lookupPath = default(string);
        // The break leaves only the inner loop, so if several resources match a candidate, the
        // last matching entry in resourceNames is used.
        foreach (var availableResource in resourceNames)
        {
            foreach (var resourcePath in genericResourceNames)
            {
                if (!string.Equals(resourcePath, availableResource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The exact-case comparison only decides whether to log; a case-only match is
                // still accepted.
                var isEqual = string.Equals(availableResource, resourcePath);
                if (!isEqual)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Equals by insencitive case comparer: {availableResource} and {resourcePath}");
                    }
                }

                lookupPath = availableResource;
                break;
            }
        }

        if (string.IsNullOrEmpty(lookupPath))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"File {frame} not found in embedded resources store");
            }

            buffer = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to read resource [MyAssembly].{lookupPath}... ");
        }

        // GetManifestResourceStream returns null when no resource has this name, which the check
        // below handles.
        using var stream = myAssembly.GetManifestResourceStream(lookupPath);
        if (stream == null)
        {
            var presentResources = myAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Missing embedded resource {lookupPath} in embedded resources store\n" + $"Present resources: {presentResources.DumpToString()}");
            }

            buffer = null;
            return false;
        }

        // The buffer is sized to the stream's full length, so the whole resource is held in memory
        // and later kept in the cache.
        buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Successfuly read resource {lookupPath} and got buffer of {buffer.Length} bytes length");
        }

        return true;
    }
}
