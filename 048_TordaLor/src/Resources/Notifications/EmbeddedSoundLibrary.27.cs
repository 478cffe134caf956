/*
 * Serves notification sounds that are embedded as manifest resources in the running assembly. The
 * constructor scans the resource names once, keeps those whose extension is supported, and
 * publishes their short names through SourceName. TryToLoadSourceByName answers from a
 * case-insensitive byte cache. On a miss it calls TryToLoadFromResources under a lock, which
 * builds candidate resource names from the sound name, matches them against the manifest list
 * ignoring case, and returns the whole stream as bytes to be cached. Failed lookups are not
 * cached, so asking again for a missing sound scans the resources again.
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

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so a lookup for "Ding" and one for "ding" share a single cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Read once for the type and shared by the constructor's listing and every later lookup.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(nameof(ResourceNames) + $": {ResourceNames.DumpToString()}");
        }

        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // A sound name is the manifest name with the namespace prefix removed, then its extension
        // dropped. For example, "TordaLor.Resources.Notifications.ding.wav" becomes "ding". Only
        // resources whose extension is in GetSupportedExtensions, compared without case, are listed.
        var soundNames = ResourceNames.Select(resourceName => new EmbeddedResourceEntry<string, string>(
                    resourceName,
                    Path.GetFileNameWithoutExtension(resourceName.Replace(resourceNamespace + ".", string.Empty))))
            .Where(entry => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(entry.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(entry => entry.SourceName)
            .ToArray();

        // The list is built only here, so SourceName never reflects resources beyond this
        // snapshot.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{resourceNamespace}: found embedded sounds - {soundNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string soundName, out byte[] soundBytes)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to load sound '{soundName}', cache entries: {cache.Count}");
        }

        // The cache is read first without the lock, so hits for already loaded sounds never wait
        // on a load in progress.
        if (cache.TryGetValue(soundName, out soundBytes))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found sound in cache: {soundName}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to load sound '{soundName}', not found cache record, loading from resources");
        }

        // Misses are loaded one at a time. A thread that waited here loads from resources again
        // rather than re-reading the cache, and its write replaces the entry under the same key.
        lock (cache)
        {
            // A true result with null data is treated as a failure, so null is never stored in the
            // cache.
            if (TryToLoadFromResources(soundName, out var sourceData) && sourceData != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Successfully loaded sound from resources: {soundName}");
                }
                    
                cache[soundName] = sourceData;
                    
                soundBytes = sourceData;
                return true;
            }

            // Nothing is cached for a failure, so the next call for this name goes through the
            // resource scan again.
            Log.Warn($"Failed to find sound, it is not registered as an embedded resource: {soundName}");
            soundBytes = null;
            return false;
        }
    }

    private bool TryToLoadFromResources(string soundName, out byte[] soundBytes)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        // Each name from GetFileNamesWithExtensions gets the namespace prefix, so candidates have the same form as
        // the manifest resource names.
        var candidateNames = GetFileNamesWithExtensions(soundName).Select(candidate => resourceNamespace + "." + candidate).ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Looking up embedded resource using candidates ({candidateNames.DumpToString()})");
        }
            
        string actualResourceName = default;
        // Every manifest name is compared with every candidate. For instance, with two candidates
        // and ten resources, there are up to twenty comparisons.
        for (var i = 0; i < ResourceNames.Length; i++)
        {
            // looking for embedded resource by inexact case-insensitive name match
            string possibleResourceName = ResourceNames[i];
            for (var k = 0; k < candidateNames.Length; k++)
            {
                var candidate = candidateNames[k];
                if (!string.Equals(candidate, possibleResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // A match that differs only in case is still accepted. The difference is only
                // logged.
                if (possibleResourceName != candidate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Inexact resource name match - '{possibleResourceName}' vs '{candidate}'");
                    }
                }
                actualResourceName = possibleResourceName;
                // This break leaves only the inner loop, so the outer scan goes on. If several
                // manifest names match, the last one in manifest order is used.
                break;
            }
        }

        // Stays null when no candidate matched any manifest name, for example when the sound name
        // has no embedded resource under this namespace.
        if (string.IsNullOrEmpty(actualResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to find resource '{soundName}'");
            }
            soundBytes = null;
            return false;
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading embedded resource ({actualResourceName})");
        }

        var resourceStream = assembly.GetManifestResourceStream(actualResourceName);
        // The name came from the manifest list, but a null stream is still handled, and the
        // current names are logged to help compare them.
        if (resourceStream == null)
        {
            var internalResourceNames = assembly.GetManifestResourceNames();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Embedded resource not found - {actualResourceName}, embedded resources: {internalResourceNames.DumpToString()}");
            }
                    
            soundBytes = null;
            return false;
        }
            
        using (resourceStream)
        {
            // The buffer is sized to the full stream length, and the method's result is the whole
            // resource as one array.
            var appSoundBufferBytes = new byte[resourceStream.Length];
            resourceStream.Read(appSoundBufferBytes, 0, appSoundBufferBytes.Length);
                
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Successfully loaded resource: {actualResourceName}, length: {appSoundBufferBytes.Length} bytes");
            }

            soundBytes = appSoundBufferBytes;
            return true;
        }
    }
}
