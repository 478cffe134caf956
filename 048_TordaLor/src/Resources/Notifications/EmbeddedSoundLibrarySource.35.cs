/*
 * Serves sound files embedded in the executing assembly as a named sound library. The constructor
 * builds the list of sound names once, keeping only resources whose extension is one that
 * GetSupportedExtensions allows. TryToLoadSourceByName returns cached bytes when it can. On a
 * cache miss it calls TryToLoadResource, which matches namespace-prefixed candidates from
 * GetSourceNameCandidates against the resource list ignoring case, and then stores the bytes.
 * Cache hits skip the lock, while loads run inside it.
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
    /// The resource names are read once when the type loads, and both the constructor and every
    /// lookup scan this same array.
    /// </summary>
    private static readonly string[] InternalResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys ignore case, so "alert" and "Alert" share one entry. The cache only ever holds
    /// successful loads.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedSounds = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource() 
    {
        var @namespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Available resources:\n\t\t{InternalResources.DumpToString()}");
        }

        // A sound's name is its resource name with the namespace prefix removed and the extension
        // dropped, so "TordaLor.Resources.Notifications.Alert.wav" lists as "Alert". Only
        // resources whose extension matches a supported one, ignoring case, are listed.
        var sound = InternalResources
            .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(@namespace + ".", string.Empty))})
            .Where(x => supportedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The list is fixed at construction, since nothing in this class adds to or removes from
        // the wrapped collection.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sound));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Sounds: [{@namespace}] {sound.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] sourceData)
    {
        var returnValue = false;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] TryToLoad sound: '{sourceName}' from {cachedSounds.Count} cached sounds");
        }

        // A hit returns at once without taking the lock, because the dictionary is safe to read
        // concurrently.
        if (cachedSounds.TryGetValue(sourceName, out sourceData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Sound {sourceName} found in the cache");
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Trying to load sound '{sourceName}'");
        }
        
        // Misses are serialized on the cache object, so only one resource read runs at a time.
        lock (cachedSounds)
        {
            // A null result counts as a failure too. Failures are never cached, so a later call
            // for the same name scans and reads again.
            if (!TryToLoadResource(sourceName, out var resourceData) || resourceData == null)
            {
                Log.Warn($"[{nameof(EmbeddedSoundLibrarySource)}] Failed to load sound {sourceName}");
                sourceData = null;
                return false;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Loading sound '{sourceName}' to cache");
            }
            cachedSounds[sourceName] = resourceData;
            sourceData = resourceData;
            returnValue = true;
        }
        return returnValue;
    }

    private bool TryToLoadResource(string sourceName, out byte[] resourceData)
    {
        var rootNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate gets the namespace prefix that manifest names carry, so a candidate
        // "Alert.wav" becomes "TordaLor.Resources.Notifications.Alert.wav".
        var candidates = GetSourceNameCandidates(sourceName).Select(x => rootNamespace + "." + x).ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Resource name candidates: {candidates.DumpToString()}");
        }

        string resourceName = null;
        // The break leaves only the inner loop and the outer loop keeps scanning. If several
        // resources match, the one latest in InternalResources is used.
        foreach (var resource in InternalResources)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The comparison above ignores case, so this logs only matches that differ in
                // letter case.
                if (resource != candidate && Log.IsDebugEnabled)
                {
                    Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Resource '{resource}' matched candidate '{candidate}' ignoring case");
                }
                resourceName = resource;
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] No embedded resource found for sound '{sourceName}'");
            }
            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Reading embedded resource '{resourceName}'");
        }

        // The name was taken from this assembly's own resource list, yet a null stream is still
        // handled as a failed load rather than thrown.
        var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            var resourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Embedded resource '{resourceName}' could not be opened, available resources: {resourceNames.DumpToString()}");
            }
            resourceData = null;
            return false;
        }

        using (stream)
        {
            // The buffer is sized from the stream's Length and filled by a single Read call, and
            // the using block disposes the stream when done.
            var data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Resource '{resourceName}' read: {data.Length} bytes");
            }
            resourceData = data;
            return true;
        }
    }
}
