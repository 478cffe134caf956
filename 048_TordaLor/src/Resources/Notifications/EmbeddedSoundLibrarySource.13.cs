/*
 * Exposes the sound files embedded in this assembly as a named library, caching each sound's bytes
 * after its first successful load. The constructor keeps the manifest resources whose extension is
 * in the base's supported list and turns each into a short name. TryToLoadSourceByName returns
 * cached bytes when present. Otherwise, under a lock, it calls TryToLoadFromResources. That method
 * builds candidate resource names from GetSupportedFileNames, finds a matching resource ignoring
 * case, and reads its stream into a byte array.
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
    private readonly ReadOnlyObservableCollection<string> sourceNames;

    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one entry. Only successful loads are stored
    /// here.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundsCache = new(StringComparer.OrdinalIgnoreCase);

    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// The resource list is read once per process and reused both to build the name list and to
    /// resolve names on load.
    /// </summary>
    private static readonly string[] AllResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        var logInstance = new
        {
            ResourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace,
            SupportedExtensions = GetSupportedExtensions()
        };

        if (Log.IsDebugEnabled) Log.Debug($"Embedded resources:\n{AllResources.DumpToString()}");

        var supportedResources = AllResources
            .Select(x => new
            {
                FullName = x,
                ShortName = Path.GetFileNameWithoutExtension(x.Replace(logInstance.ResourceNamespace + ".", string.Empty))
            })
            .Where(x => logInstance.SupportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(x.FullName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.ShortName)
            .ToArray();

        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(supportedResources));

        if (Log.IsDebugEnabled) Log.Debug($"[{logInstance.ResourceNamespace}] Supported resources:\n{supportedResources.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string value, out byte[] contents)
    {
        if (Log.IsDebugEnabled) Log.Debug($"[{value}] Resource loading, sounds in cache: {soundsCache.Count}");

        // Cache hits are served without taking the lock.
        if (soundsCache.TryGetValue(value, out contents))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Sound is fetched from cache: {value}");
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Sound {value} is not cached, is loading from resources");

        // Loading and storing happen inside the lock, so only one caller at a time reads resources
        // and writes new entries.
        lock (soundsCache)
        {
            // A failed load is not cached, so every later request for the same name searches the
            // resources again.
            if (!TryToLoadFromResources(value, out var loadedContents) || loadedContents == null)
            {
                Log.Warn($"Failed to load sound from resources, sound name: {value}");
                contents = null;
                return false;
            }

            if (Log.IsDebugEnabled) Log.Debug($"Loaded resource: {value}");
            soundsCache[value] = loadedContents;
            contents = loadedContents;
            return true;
        }
    }

    private bool TryToLoadFromResources(string value, out byte[] contents)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var candidateNames = GetSupportedFileNames(value).Select(x => $"{resourceNamespace}.{x}").ToArray();
        if (Log.IsDebugEnabled) Log.Debug($"Resolving sound resource, candidates:\n{candidateNames.DumpToString()}");

        string resourceName = null;
        // The break only leaves the inner loop, so when several resources match, the last one in
        // the list wins.
        foreach (var resource in AllResources)
        {
            foreach (var candidateName in candidateNames)
            {
                if (!string.Equals(candidateName, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // An exact ordinal comparison picks out matches that differ only in letter case,
                // which are accepted but logged.
                if (resource != candidateName && Log.IsDebugEnabled)
                {
                    Log.Debug($"Resource name case does not match: resource={resource}, expected={candidateName}");
                }

                resourceName = resource;
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Sound resource not found {value}");
            contents = null;
            return false;
        }

        if (Log.IsDebugEnabled)
            Log.Debug($"Loading resource {resourceName}");
        var stream = assembly.GetManifestResourceStream(resourceName);
        // A name from the list can still fail to open, and this is reported as a failed load
        // rather than thrown.
        if (stream == null)
        {
            var allResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Resource {resourceName} not found in resources list: {allResourceNames.DumpToString()}");
            contents = null;
            return false;
        }

        using (stream)
        {
            // The buffer is sized to the stream's full length, and the bytes are read into it in a
            // single call.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled) Log.Debug($"Loaded embedded sound {resourceName}, size: {buffer.Length} bytes");
            contents = buffer;
            return true;
        }
    }
}
