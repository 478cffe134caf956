/*
 * Exposes sound files embedded in this assembly as a named library with an in-memory cache. The
 * constructor filters the manifest resource names down to supported extensions and turns each into
 * a short name without the namespace prefix or extension. TryToLoadSourceByName answers from a
 * case-insensitive cache and, on a miss, calls LoadInternal under a lock. LoadInternal matches
 * candidate names from the base class against the resource list and reads the matching stream into
 * a byte array. Failed loads are not cached, so they are retried on the next call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : EmbeddedSoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once for the type; both the constructor and LoadInternal scan this same array instead
    /// of querying the assembly again.
    /// </summary>
    private static readonly string[] InternalResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// OrdinalIgnoreCase lets "Ping" and "ping" share one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug(() => $"Internal resources list: {InternalResources.DumpToString()}");

        // This is the namespace, not the assembly name. It is used as the resource-name prefix, so
        // a resource "TordaLor.Resources.Notifications.ping.wav" has the prefix removed and then
        // its extension dropped, giving the short name "ping".
        var currentAssemblyName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        var sounds = InternalResources
            .Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(currentAssemblyName + ".", string.Empty)),
            })
            .Where(x => supportedExtensions.Any(supportedExt => string.Equals(supportedExt, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();

        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sounds));
        if (Log.IsDebugEnabled) Log.Debug(() => $"[{currentAssemblyName}] Discovered sounds: {sounds.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string nameWithoutExtension, out byte[] data)
    {
        if (Log.IsDebugEnabled) Log.Debug(() => $"Trying to load internal resource [{nameWithoutExtension}], cache len: {cache.Count}");
        // Cache hits return without taking the lock; ConcurrentDictionary supports concurrent
        // reads.
        if (cache.TryGetValue(nameWithoutExtension, out data))
        {
            if (Log.IsDebugEnabled) Log.Debug(() => $"Data was found in cache: {nameWithoutExtension}");
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug(() => $"Data for {nameWithoutExtension} not found in cache, loading...");
        // Locking the cache instance serializes loads from the assembly across callers.
        lock (cache)
        {
            // Null data counts as a failure, so the cache never holds a null entry.
            if (!LoadInternal(nameWithoutExtension, out var loadedData) || loadedData == null)
            {
                Log.Warn($"Failed to load internal resource, name={nameWithoutExtension}");
                data = null;
                return false;
            }

            if (Log.IsDebugEnabled) Log.Debug(() => $"Data loaded, storing to cache: {nameWithoutExtension}");
            cache[nameWithoutExtension] = loadedData;
            data = loadedData;
            return true;
        }
    }

    private bool LoadInternal(string path, out byte[] data)
    {
        var currentAssemblyName = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Builds fully qualified candidates by prefixing each name from GetSupportedFileNames with
        // the namespace, mirroring the stripping done in the constructor.
        var supportedExts = GetSupportedFileNames(path).Select(x => $"{currentAssemblyName}.{x}").ToArray();

        if (Log.IsDebugEnabled) Log.Debug($"Potential resource paths: {supportedExts.DumpToString()}");

        string resourceName = null;
        var assembly = Assembly.GetExecutingAssembly();
        // The outer loop has no break, so when several resources match, the last one in
        // InternalResources order is used.
        foreach (var internalResource in InternalResources)
        {
            for (var pathIdx = 0; pathIdx < supportedExts.Length; pathIdx++)
            {
                var resPath = supportedExts[pathIdx];
                if (string.Equals(internalResource, resPath, StringComparison.OrdinalIgnoreCase))
                {
                    // This comparison only decides whether to write the debug message;
                    // resourceName is assigned either way.
                    if (resourceName != resPath)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Overriding resource path: {resourceName} => {resPath} (match: {internalResource})");
                    }

                    resourceName = internalResource;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Embedded resource {path} was not found");
            data = default;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Using resource: {resourceName}");
        using var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            var internalResNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Failed to discover internal resource {resourceName}, all resources: {internalResNames.DumpToString()}");
            data = default;
            return false;
        }

        // The buffer is sized from the stream's reported length, and a single Read fills it.
        var buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled) Log.Debug($"Discovered resource {resourceName} of size {buffer.Length}");
        data = buffer;
        return true;
    }
}
