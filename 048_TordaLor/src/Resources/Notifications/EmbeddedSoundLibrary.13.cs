/*
 * Serves notification sounds embedded as manifest resources in the executing assembly. The
 * constructor builds the list of available sound names once from the resource names.
 * TryToLoadSourceByName checks a case-insensitive byte-array cache first. On a miss it calls
 * TryLoadSoundFile under a lock, which matches candidate resource names against the assembly's
 * resources and reads the chosen stream into memory. Successful loads go into the cache; failures
 * are not stored, so a later call for the same name tries the assembly again.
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

    /// <summary>
    /// Read once per process and shared by every instance, both for building source names and for
    /// matching candidates when loading.
    /// </summary>
    private static readonly string[] AvailableResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> SourceNameValue;

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Initializing embedded source, available resources: {AvailableResources.DumpToString()}");
        }
        var soundsNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        // The values are compared with Path.GetExtension, so each one is used as an extension, dot
        // included.
        var supportedExtensions = GetDefaultSourceNames();
        // A source name is the resource name with the namespace and the extension removed, e.g.
        // "TordaLor.Resources.Notifications.ping.wav" gives "ping". Only resources whose
        // extension matches a supported one, ignoring case, are listed.
        var availableResources = AvailableResources
            .Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(soundsNamespace + ".", string.Empty))
            })
            .Where(x => supportedExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // Built once here and never changed afterwards, so the list does not track later changes.
        SourceNameValue = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableResources));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Initialized embedded source in {soundsNamespace}: {availableResources.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => SourceNameValue;

    public override bool TryToLoadSourceByName(string soundName, out byte[] result)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Searching for sound {soundName}, cached resources: {resourceCache.Count}");
        }
        // This lookup runs without the lock. Two threads missing at once will each load the same
        // resource in turn, and the second write replaces the first.
        if (resourceCache.TryGetValue(soundName, out result))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource cache hit for {soundName}");
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound {soundName} is not cached, trying to load it");
        }
        // Loads are serialized on the cache object itself. The cache is not checked again inside
        // the lock.
        lock (resourceCache)
        {
            // A null array counts as a failure even when the loader reports success, so null is
            // never cached.
            if (!TryLoadSoundFile(soundName, out var soundData) || soundData == null)
            {
                Log.Warn($"Failed to load sound {soundName}");
                result = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding sound to cache: {soundName}");
            }
            resourceCache[soundName] = soundData;
            result = soundData;
            return true;
        }
    }

    private bool TryLoadSoundFile(string soundName, out byte[] result)
    {
        var soundsNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each name returned for the sound gets the class namespace as a prefix, which is the form
        // manifest resource names take.
        var candidates = GetSourceNamesWithExtension(soundName)
            .Select(x => soundsNamespace + "." + x)
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Candidates for resource file: {candidates.DumpToString()}");
        }
        var files = AvailableResources;

        var sourceResourceName = default(string);
        // The break below leaves only the inner loop. When several resources match, the one latest
        // in the resource list is used.
        foreach (var resourceName in files)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(candidate, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // Logged only when the match differs in letter case from the candidate.
                if (resourceName != candidate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Resource match: {resourceName} == {candidate}");
                    }
                }
                sourceResourceName = resourceName;
                break;
            }
        }

        // Reached when no candidate matched any resource name.
        if (string.IsNullOrEmpty(sourceResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Couldn't find resource with given name {soundName} (case-insensitive)");
            }
            result = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Using resource file {sourceResourceName}");
        }

        // Uses the name exactly as the assembly lists it, not the candidate's casing.
        var fileStream = assembly.GetManifestResourceStream(sourceResourceName);
        if (fileStream == null)
        {
            // Queries the assembly again instead of reusing the cached list, so the log shows its
            // current names.
            var availableResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource file {sourceResourceName} not found in files: {availableResourceNames.DumpToString()}");
            }
            result = null;
            return false;
        }
        using (fileStream)
        {
            // The buffer is sized from the stream length. The returned array is this buffer,
            // whatever count Read reports.
            var buffer = new byte[fileStream.Length];
            var length = fileStream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded embedded file {sourceResourceName} to memory ({buffer.Length} bytes)");
            }
            result = buffer;
            return true;
        }
    }
}
