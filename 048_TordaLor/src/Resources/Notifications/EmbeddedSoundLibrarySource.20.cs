/*
 * Publishes the audio files embedded as manifest resources under this type's namespace as a named
 * sound library and serves their bytes on request. The constructor filters the assembly's resource
 * names by supported extension and strips the namespace prefix and extension to build the list of
 * source names. TryToLoadSourceByName first checks a case-insensitive cache. On a miss it takes a
 * lock, resolves the name to a resource through alternate file names, reads the whole resource
 * into a byte array and caches it. The resource name list is read once and shared by every
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using PInvoke;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

/// <summary>
/// Sound library source which loads sound files embedded as assembly resources in the namespace of this type
/// </summary>
internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Captured once when the type initializes and used both for building the source list and for
    /// lookup, so it reflects only the executing assembly.
    /// </summary>
    private static readonly string[] ResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Alert" and "alert" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded available resources: {ResourceNames.DumpToString()}");
        }

        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = GetSupportedExtensions();
        // Example: with ".wav" supported, "TordaLor.Resources.Notifications.alert.wav" yields
        // source name "alert". Replace removes every occurrence of the namespace plus dot. The
        // extension filter checks the full resource name.
        var availableSources = ResourceNames
            .Select(resourceName => new
            {
                InternalResourceName = resourceName,
                SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace($"{namespaceName}.", string.Empty)),
            })
            .Where(resource => extensions.Any(extension => string.Equals(extension, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(resource => resource.SourceName)
            .ToArray();

        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableSources));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{namespaceName} available resources: {availableSources.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading audio resource by path {name}, cache size: {resourceCache.Count}");
        }

        // Lock-free fast path: once a sound is cached, later calls return the same array without
        // touching the assembly.
        if (resourceCache.TryGetValue(name, out resourceData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Located cached audio resource {name}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading resource {name} from embedded assembly resources");
        }

        // Misses are loaded one at a time, so concurrent callers do not read and store the same
        // resource in parallel.
        lock (resourceCache)
        {
            if (TryToLoadEmbeddedResource(name, out var cachable) && cachable != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loaded resource {name}, caching it");
                }

                // Only successful, non-null loads are cached, so an unknown name is searched again
                // and warned about on every call.
                resourceCache[name] = cachable;
                resourceData              = cachable;
                return true;
            }
            else
            {
                Log.Warn($"Could not locate resource with name {name}");
            }
        }

        return false;
    }

    private bool TryToLoadEmbeddedResource(string name, out byte[] resourceData)
    {
        var namespaceName = GetType().Namespace;

        var assembly = Assembly.GetExecutingAssembly();
        // Each name returned by GetAlternateFileNames is prefixed with the namespace so it can be
        // compared with full manifest resource names.
        var candidateNames = GetAlternateFileNames(name)
            .Select(fileName => $"{namespaceName}.{fileName}")
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Supported extensions: {candidateNames.DumpToString()}");
        }

        string resourceName = default;

        // Every resource is compared with every candidate, ignoring case. The break leaves only
        // the inner loop, so the last resource in ResourceNames order that matches any candidate
        // is the one chosen.
        foreach (var embeddedResourceName in ResourceNames)
        {
            foreach (var candidateName in candidateNames)
            {
                if (string.Equals(candidateName, embeddedResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (embeddedResourceName != candidateName && Log.IsDebugEnabled)
                    {
                        Log.Debug($"Will ignore {embeddedResourceName} since it's extension is shadowed by another supported resource {candidateName}");
                    }
                    resourceName = embeddedResourceName;
                    break;
                }
            }
        }

        // resourceName stays unset when nothing matched.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Could not find resource {name} in the resource collection");
            }

            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading embedded resource {resourceName}");
        }

        // The using declaration disposes the stream when the method returns, on both the failure
        // and success paths.
        using var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var manifestResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Could not locate resource source stream for {resourceName}, available manifest resources: {manifestResourceNames.DumpToString()}");
            }

            resourceData = null;
            return false;
        }

        // The buffer is sized from the stream's reported length and filled by a single Read call.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource {resourceName} of the size {buffer.Length} loaded from embedded assembly resources");
        }

        resourceData = buffer;
        return true;
    }
}
