/*
 * Serves notification sounds that are embedded as manifest resources in the executing assembly.
 * The constructor lists every resource with a supported extension under a bare name.
 * TryToLoadSourceByName checks a case-insensitive cache first. On a miss it resolves the name to a
 * resource through GetCandidateNames, reads the whole stream into a byte array and caches the
 * result. Loads run under a lock on the cache dictionary, but cache reads do not take it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : AbstractSoundLibrarySource, IEmbeddedSoundLibrarySource
{
    private static readonly TordaLor.Logging.IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Read once per process and shared by all instances; both the constructor's listing and every
    /// lookup match against this array.
    /// </summary>
    private static readonly string[] MemberNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
    
    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keyed case-insensitively, so "Ping" and "ping" share one entry; only successful loads are
    /// stored, so a failed name is retried on each call.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedSounds = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        Log.Debug(() => "Embedded sound library mapping:\n" + MemberNames.DumpToString());
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = GetSupportedExtensions();
        // Only resources whose extension is supported, compared case-insensitively, are listed.
        // The namespace prefix is removed and the extension stripped, so
        // "TordaLor.Resources.Notifications.ping.wav" is listed as "ping".
        var poeSounds = System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(System.Linq.Enumerable.Select(MemberNames, resource => new
        {
            OriginalResourceName = resource,
            ResourceName = System.IO.Path.GetFileNameWithoutExtension(resource.Replace(ns + ".", string.Empty))
        }), resource => new
        {
            SourceName = resource.ResourceName,
            resource.OriginalResourceName
        }), resource => System.Linq.Enumerable.Any(extensions, c => string.Equals(c, System.IO.Path.GetExtension(resource.OriginalResourceName), StringComparison.OrdinalIgnoreCase))).Select(resource => resource.SourceName).ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(poeSounds));
        Log.Debug(() => "poeSounds in " + ns + ":\n" + poeSounds.DumpToString());
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] soundData)
    {
        Log.Debug(() => $"Returning sound object: {name}, total items in cache: {cachedSounds.Count}");
        // Fast path without the lock, which the concurrent dictionary permits alongside writes
        // made inside the lock.
        if (cachedSounds.TryGetValue(name, out soundData))
        {
            Log.Debug(() => "Return sound object from cache: " + name);
            return true;
        }
        Log.Debug(() => $"Sound object {name} not founded, loading...");
        // The cache is not checked again inside the lock, so threads that miss at the same time
        // each load the resource, and the last one to write keeps its entry.
        lock (cachedSounds)
        {
            // A successful call that yields null is handled as a failure, so null is never cached.
            if (TryToLoadSoundInternal(name, out var cachedData) == false || cachedData == null)
            {
                Log.Warn(() => $"Could not load sound for {name}");
                soundData = null;
                return false;
            }

            Log.Debug(() => $"Save cached data in cache: {name}");
            cachedSounds[name] = cachedData;
            soundData = cachedData;
            return true;
        }
    }

    private bool TryToLoadSoundInternal(string name, out byte[] soundData)
    {
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        // Candidate names gain the namespace prefix so they compare with full manifest names;
        // "ping.wav" becomes "TordaLor.Resources.Notifications.ping.wav".
        var names = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(GetCandidateNames(name), candidate => ns + "." + candidate));

        Log.Debug(() => $"Available resources: {ObjectExtensions.DumpToString(names)}");
        string text = default;
        string[] resourceNames = MemberNames;
        // The break leaves only the inner loop, so when several resources match some candidate,
        // the last matching one in MemberNames is used.
        for (int i = 0; i < resourceNames.Length; i++)
        {
            string resourceName = resourceNames[i];
            var candidates = names;
            for (int j = 0; j < candidates.Length; j++)
            {
                string candidate = candidates[j];
                if (string.Equals(candidate, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    // Only a difference in letter case reaches this branch, since the names
                    // already matched ignoring case.
                    if (resourceName != candidate)
                    {
                        Log.Debug(() => "mapped sound resource: " + resourceName + " -> " + candidate);
                    }
                    text = resourceName;
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(text))
        {
            Log.Debug(() => $"Matching resource was not found for '{name}'");
            soundData = null;
            return false;
        }
        Log.Debug(() => "Fetching resource stream: " + text);
        var manifestResourceStream = executingAssembly.GetManifestResourceStream(text);
        if (manifestResourceStream == null)
        {
            var availableNames = executingAssembly.GetManifestResourceNames();
            Log.Debug(() => $"Can't find specific audio resource '{text}'\nAvailable sources: {availableNames.DumpToString()}");
            soundData = null;
            return false;
        }
        using var stream = manifestResourceStream;
        // The checked cast throws OverflowException for a stream longer than int.MaxValue bytes
        // instead of making a wrong-sized buffer.
        byte[] buffer = new byte[checked((int)stream.Length)];
        stream.Read(buffer, 0, buffer.Length);
        Log.Debug(() => $"Loaded sound '{text}' ({buffer.Length} bytes)");
        soundData = buffer;
        return true;
    }
}
