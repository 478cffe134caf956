/*
 * Serves notification sounds that are embedded as manifest resources in the executing assembly.
 * The constructor lists every resource with a supported extension, strips this type's namespace
 * and the extension, and exposes the resulting names through SourceName. TryToLoadSourceByName
 * first checks a case-insensitive byte cache. On a miss it calls TryToLoadResourceByName under a
 * lock, which maps the name to a full resource name and reads its stream into an array. Only
 * successful loads are cached, so a failed name is retried on every call.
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

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase,
    IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once per process and shared by all instances; both the constructor and the lookup scan
    /// this array.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;

    /// <summary>
    /// Keys ignore case, so "A" and "a" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resources: {ResourceNames.DumpToString()}");
        }

        var extensions = GetSupportedExtensions();
        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Example: "TordaLor.Resources.Notifications.ding.wav" becomes "ding". A resource outside
        // this namespace keeps its dotted prefix and loses only its extension. The extension
        // filter below checks the original resource name.
        var availableNames = ResourceNames
            .Select(name => new ResourceMapping<string, string>(name, Path.GetFileNameWithoutExtension(name.Replace(namespaceName + ".", string.Empty))))
            .Where(mapping =>
            {
                // Only resources whose extension matches one from GetSupportedExtensions, ignoring case, are
                // listed.
                return extensions.Any(extension => string.Equals(extension, Path.GetExtension(mapping.InternalResourceName), StringComparison.OrdinalIgnoreCase));
            })
            .Select(mapping => mapping.SourceName)
            .ToArray();

        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Prepared prefix: {namespaceName}, available files: {availableNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading sound {name}, cache size: {cache.Count}");
        }
        // This lookup takes no lock, so cached sounds are returned without waiting on a load in
        // progress.
        if (cache.TryGetValue(name, out resourceData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Using cached sound {name}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound {name} not found in cache");
        }
        // The cache is not checked again inside the lock, so two threads that miss together both
        // load the resource, one after the other.
        lock (cache)
        {
            if (!TryToLoadResourceByName(name, out resourceData) || resourceData == null)
            {
                Log.Warn($"FAILED to load sound {name}");
                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Sound loaded successfully, caching it: {name}");
            }

            // The indexer overwrites, so a second load of the same name replaces the entry instead
            // of throwing.
            cache[name] = resourceData;
            return true;
        }
    }

    private bool TryToLoadResourceByName(string name, out byte[] resourceData)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Each file name from GetFileNamesWithExtensions gets this type's namespace as a prefix,
        // matching the resource names that the constructor trimmed.
        var variants = GetFileNamesWithExtensions(name)
            .Select(variant => typeof(EmbeddedSoundLibrarySource).Namespace + "." + variant)
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Executing assembly: {variants.DumpToString()}");
        }

        // identify full resource name
        string resourceName = null;
        var resourceNames = ResourceNames;
        foreach (var candidate in resourceNames)
        {
            foreach (var variant in variants)
            {
                // Comparison ignores case, so a requested name differing only in case still finds
                // its resource.
                if (!string.Equals(variant, candidate, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (candidate != variant)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Selected resource name occurrency(from {candidate} to {variant}) disregarding the difference in case");
                    }
                }

                resourceName = candidate;
                // This break leaves only the inner loop, so scanning continues and the last
                // matching candidate in ResourceNames is the one used.
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Unable to find embedded resource for {name}");
            }

            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading resource {resourceName}");
        }

        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load embedded resource {resourceName}, list of available resources: {availableResources.DumpToString()}");
            }

            resourceData = null;
            return false;
        }

        using (resourceStream)
        {
            // The buffer is sized to the whole resource length, and the stream is disposed when
            // the using block exits.
            resourceData = new byte[resourceStream.Length];
            resourceStream.Read(resourceData, 0, resourceData.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded sound sample {resourceName}(size {resourceData.Length})");
            }

            return true;
        }
    }
}
