/*
 * Serves notification sounds stored as manifest resources in the executing assembly. The
 * constructor keeps the resource names that have a supported extension and exposes them as sound
 * names, without the namespace prefix or the extension. TryToLoadSourceByName first checks a
 * case-insensitive byte cache. On a miss it takes a lock on the cache, matches the name against
 * file-name candidates, reads the whole resource and caches the bytes for later calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : BaseSoundLibrarySource, IEmbeddedSoundLibrarySource
{
     private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();

    /// <summary>
    /// Read once, when the type is initialized, and shared by every instance; both the constructor
    /// and the resource lookup scan this array.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames(); 
    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" hit the same cached bytes.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled) Log.Debug($"All resources: {ResourceNames.DumpToString()}");
        var targetNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // Strips the namespace prefix and the extension. For example,
        // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Replace removes every
        // occurrence of the prefix, not only the leading one.
        var embeddedSource = ResourceNames
            .Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{targetNamespace}.", string.Empty)),
            })
            .Where(x =>
            {
                // The extension is taken from the full resource name, for example ".wav" from
                // "TordaLor.Resources.Notifications.ping.wav".
                var extension = Path.GetExtension(x.InternalResourceName);
                return supportedExtensions.Any(supportedExtension => string.Equals(supportedExtension, extension, StringComparison.OrdinalIgnoreCase));
            })
            .Select(x => x.SourceName)
            .ToArray();
        // The inner collection is built once and never changed afterwards, so the list stays fixed
        // for the lifetime of the instance.
        sourceName = new(new ObservableCollection<string>(embeddedSource));

        if (Log.IsDebugEnabled) Log.Debug($"SourceNames from {targetNamespace} => {embeddedSource.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string soundName, out byte[] sound)
    {
        var result = false;

        if (Log.IsDebugEnabled) Log.Debug($"Loading {soundName}, cached sounds count: {cache.Count}");
        if (!cache.TryGetValue(soundName, out sound))
        {
            if (Log.IsDebugEnabled) Log.Debug($"[Lock] Entering lock to verify if {soundName} is already loaded from resources");

            // The cache is not checked again inside the lock, so two threads that both missed will
            // each read the resource. The indexer assignment then lets the later result replace
            // the earlier one.
            lock (cache)
            {
                // A lookup that reports success but yields null data is also treated as a failure,
                // so nothing null is ever cached.
                if (!TryFindAndLoadResource(soundName, out var soundData) || soundData == null)
                {
                    Log.Warn($"Failed to find sound in cache and resources: {soundName}");
                    sound = null;
                    return false;
                }

                if (Log.IsDebugEnabled) Log.Debug($"Caching {soundName}");
                cache[soundName] = soundData;
                sound = soundData;
                result = true;
            }
        }
        else
        {
            if (Log.IsDebugEnabled) Log.Debug($"Sound {soundName} is already cached");
            result = true;
        }

        return result;
    }

    private bool TryFindAndLoadResource(string soundName, out byte[] data)
    {
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var executingAssembly = Assembly.GetExecutingAssembly();

        // Each file-name candidate is prefixed with the namespace to form a full resource name,
        // for example "ping.wav" becomes "TordaLor.Resources.Notifications.ping.wav".
        var resources = GetSourceFileNameCandidates(soundName).Select(x => $"{resourceNamespace}.{x}").ToArray();
        if (Log.IsDebugEnabled) Log.Debug($"Autodetect embedded resource type, candidates: {resources.DumpToString()}?");
        string currentCandidate = null;

        // The break below only leaves the inner loop. If several resources match, the last
        // matching one in ResourceNames is used.
        foreach (var resourceName in ResourceNames)
        {
            foreach (var candidate in resources)
            {
                if (!string.Equals(candidate, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // After a case-insensitive match, an ordinal mismatch means only the casing
                // differs; that case is logged.
                if (resourceName != candidate)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"found embedded resource {resourceName} =>  {candidate}");
                }

                currentCandidate = resourceName;
                break;
            }
        }

        if (string.IsNullOrEmpty(currentCandidate))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Failed to find sound {soundName} in embedded resources");
            data = null;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Using lookup name: {currentCandidate}");
        // The stream is opened with the name exactly as it appears in the resource list, not with
        // the candidate's casing.
        var stream = executingAssembly.GetManifestResourceStream(currentCandidate);
        if (stream == null)
        {
            var resourceNames = executingAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Failed to find resource {currentCandidate} from Assembly resources: {resourceNames.DumpToString()}");

            data = null;
            return false;
        }

        using (stream)
        {
            // The buffer is sized to the full stream length, so the whole sound is held in memory
            // and cached as one array.
            var content = new byte[stream.Length];
            stream.Read(content, 0, content.Length);
            if (Log.IsDebugEnabled) Log.Debug($"Successfully loaded {currentCandidate}, size: {content.Length}");

            data = content;
            return true;
        }
    }
}
