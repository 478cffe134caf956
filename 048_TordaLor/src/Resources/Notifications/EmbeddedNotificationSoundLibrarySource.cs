/*
 * Exposes audio files embedded as manifest resources in the assembly as a named sound library. The
 * constructor scans the resource names once. It keeps those whose extension the base class
 * supports and publishes their extensionless names through SourceName. TryToLoadSourceByName first
 * checks a case-insensitive byte cache. On a miss it locks the cache, resolves the name to a
 * resource through TryGetResourceStreamBySoundName, and stores the bytes it reads for later calls.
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

internal sealed class EmbeddedNotificationSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedNotificationSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once per type; both the constructor's listing and every lookup match against this
    /// snapshot.
    /// </summary>
    private static readonly string[] AllResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> soundFileNamesStorage;
    /// <summary>
    /// Keys compare ignoring case, so "ding" and "Ding" share one entry; no member of this class
    /// removes an entry once it is stored.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundsCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedNotificationSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"AllResourceNames:\n\t{AllResourceNames.DumpToString()}");
        }

        // This prefix is stripped from resource names, so
        // "TordaLor.Resources.Notifications.Ding.wav" becomes "Ding"; resources outside this
        // namespace are not filtered out and keep their dotted prefix.
        var @namespace = GetType().Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // The extension test uses the full resource name, so only the last dotted segment counts,
        // and it is compared ignoring case.
        var knownAudioType = AllResourceNames
            .Select(x => new {ResourceName = x, NameWithoutExtension = Path.GetFileNameWithoutExtension(x.Replace(@namespace + ".", string.Empty))})
            .Where(x => supportedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.ResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.NameWithoutExtension)
            .ToArray();
        // The read-only wrapper sits over a collection that no member changes afterwards, so the
        // list is fixed after construction.
        this.soundFileNamesStorage = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(knownAudioType));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"EmbeddedSounds [{@namespace}]: {knownAudioType.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => soundFileNamesStorage;

    public override bool TryToLoadSourceByName(string soundName, out byte[] bytes)
    {
        if (Log.IsDebugEnabled) Log.Debug($"Trying to load sound {soundName}..., sounds cache: {soundsCache.Count}");
        // This lookup runs without the lock; the concurrent dictionary allows the read while
        // another thread writes.
        if (soundsCache.TryGetValue(soundName, out bytes))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Found {soundName} in cache");
            return true;
        }
            
        if (Log.IsDebugEnabled) Log.Debug($"Trying to load sound {soundName}...");
        // Resource loads and cache writes go through this lock one at a time.
        lock (soundsCache)
        {
            if (TryGetResourceStreamBySoundName(soundName, out var bytesResult) && bytesResult != null)
            {
                if (Log.IsDebugEnabled) Log.Debug($"Storing {soundName} in cache");
                soundsCache[soundName] = bytesResult; 
                bytes = bytesResult;
                return true;
            }
            else
            {
                // A failed name is not cached, so the next call for the same name searches the
                // resources again.
                Log.Warn($"Haven't found {soundName} in cache and could not load it");
                bytes = null;
            }
        }

        return false;
    }

    private bool TryGetResourceStreamBySoundName(string soundName, out byte[] bytes)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var notificationsNamespace = GetType().Namespace;
        // Each candidate is a file name from the base class prefixed with this type's namespace,
        // which is how the embedded resources are named.
        var candidateResourceNames = GetFileNamesWithExtensions(soundName).Select(x => $"{notificationsNamespace}.{x}").ToArray();
        if (Log.IsDebugEnabled) Log.Debug($"[{nameof(EmbeddedNotificationSoundLibrarySource)}] Try to load stream of resource {candidateResourceNames.DumpToString()} ...");

        string embeddedResourceName = null;
            
        // The break leaves only the inner loop, so when several resources match, the last one in
        // AllResourceNames wins. Matching ignores case, and the resource's own casing is kept for
        // the stream lookup.
        foreach (var resourceName in AllResourceNames)
        {
            foreach (var candidateResourceName in candidateResourceNames)
            {
                if (string.Equals(candidateResourceName, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (resourceName != candidateResourceName && Log.IsDebugEnabled) Log.Debug($"Found embedded sound resource {resourceName} for name {candidateResourceName}");
                    embeddedResourceName = resourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(embeddedResourceName))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Could not find {soundName} in embedded resources");
            bytes = default;
            return false;
        }
            
        if (Log.IsDebugEnabled) Log.Debug($"Loading stream for resource {embeddedResourceName}");
        var soundStream = assembly.GetManifestResourceStream(embeddedResourceName);
        if (soundStream == null)
        {
            var resourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"[{nameof(EmbeddedNotificationSoundLibrarySource)}] Could not retrieve embedded resource stream with name {embeddedResourceName},\n\tAvailable resources:{resourceNames.DumpToString()}");
            bytes = default;
            return false;
        }
            
        // The buffer is sized from the stream length and filled with one Read call; the stream is
        // disposed when the method returns.
        using (soundStream)
        {
            bytes = new byte[soundStream.Length];
            soundStream.Read(bytes, 0, bytes.Length);
            if (Log.IsDebugEnabled) Log.Debug($"[{nameof(EmbeddedNotificationSoundLibrarySource)}] Loaded notification sound, name {embeddedResourceName}, length {bytes.Length}");
            return true;
        }
    }
}
