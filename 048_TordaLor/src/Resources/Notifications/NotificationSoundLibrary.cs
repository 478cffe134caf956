/*
 * Lists the sound files embedded in the executing assembly under this class's namespace and loads
 * their bytes on request. The constructor works out the sound names once. TryToLoadSourceByName
 * first checks a cache that ignores case. On a miss it asks TryLoadResource, which matches
 * candidate resource names case-insensitively and reads the whole resource stream. Only successful
 * loads are cached, so a failed name is looked up again on every query.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class NotificationSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(NotificationSoundLibrary).PrepareLogger();
    private readonly ReadOnlyObservableCollection<string> soundNames;
    /// <summary>
    /// Keys ignore case, so "Alert" and "alert" share one cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Read once per type, and used both to build the name list and to match names at load time.
    /// </summary>
    private static readonly string[] AllResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public NotificationSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("All internal manifest resources: " + AllResourceNames.DumpToString());
        }

        // The namespace is the prefix of every embedded resource name here. It is stripped to form
        // sound names and added back when loading.
        var scope = typeof(NotificationSoundLibrary).Namespace;
        ISet<string> extensions = GetSupportedExtensions();
        // A sound's name is its resource name with the namespace and extension removed. For
        // example, "TordaLor.Resources.Notifications.alert.wav" becomes "alert". Only resources
        // with a supported extension, compared ignoring case, are listed.
        var availableSoundNames = from name in AllResourceNames
            select new ResourceNameMapping<string, string>(name, Path.GetFileNameWithoutExtension(name.Replace(scope + ".", string.Empty))) into x
            where extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase))
            select x.SourceName;

        var availableSourcesNames = availableSoundNames.ToArray();
        soundNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableSourcesNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{scope}] Available embedded sounds: {availableSourcesNames.DumpToString()}");
        }
    }

    /// <summary>
    /// The same collection built in the constructor is returned every time, and nothing here
    /// changes it afterwards.
    /// </summary>
    public override ReadOnlyObservableCollection<string> SourceName => soundNames;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] bytes)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Processing query for sound {sourceName}, current cache size: {cache.Count}");
        }

        // This cache hit is checked without taking the lock, so repeated queries for a loaded
        // sound skip the resource search.
        if (cache.TryGetValue(sourceName, out bytes))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found sound in cache: {sourceName}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading sound {sourceName} from disk");
        }

        // Loads and cache writes for different names run one at a time. Because the cache is not
        // checked again inside the lock, two callers that both missed may each load the same
        // resource.
        lock (cache)
        {
            // A failed lookup or null bytes is not cached, so the same name is retried on the next
            // call.
            if (TryLoadResource(sourceName, out var loadedBytes) && loadedBytes != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Registered sound in local cache: {sourceName}");
                }

                cache[sourceName] = loadedBytes;
                bytes = loadedBytes;
                return true;
            }

            Log.Warn($"Failed to load sound file {sourceName}");
            bytes = null;
            return false;
        }
    }

    private bool TryLoadResource(string sourceName, out byte[] bytes)
    {
        var scope = typeof(NotificationSoundLibrary).Namespace;
        var assm = Assembly.GetExecutingAssembly();

        // Each file name built by GetFileNamesWithExtensions for the sound gets the namespace
        // prefix added. For example, "alert" with ".wav" becomes
        // "TordaLor.Resources.Notifications.alert.wav".
        var candidateNames = GetFileNamesWithExtensions(sourceName)
            .Select(x => scope + "." + x)
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug("Looking for resources: " + candidateNames.DumpToString() + "...");
        }

        string resourceName = default;
        // The break only leaves the inner loop. If several resources match, the last one in
        // AllResourceNames is used.
        foreach (var name in AllResourceNames)
        {
            for (var index = 0; index < candidateNames.Length; index++)
            {
                var candidate = candidateNames[index];
                if (string.Equals(candidate, name, StringComparison.OrdinalIgnoreCase))
                {
                    if (name != candidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Found resource {name} that matches sound name {candidate} ignoring case");
                        }
                    }

                    resourceName = name;
                    break;
                }
            }
        }

        // resourceName stays null when no candidate matched any resource name.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Could not find resource for name " + sourceName + ".");
            }

            bytes = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug("Loading resource " + resourceName + "...");
        }

        // This can return null even for a listed name. The code handles that below by logging the
        // current resource list.
        var res = assm.GetManifestResourceStream(resourceName);
        if (res == null)
        {
            var allResourceNames = assm.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Could not find manifest resource " + resourceName + ", available resources: " + allResourceNames.DumpToString());
            }

            bytes = null;
            return false;
        }

        using var stream = res;

        // The buffer is sized to the whole stream, so the resource is read into memory in one
        // array.
        var bytesArray = new byte[stream.Length];
        stream.Read(bytesArray, 0, bytesArray.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource load complete, resource: {resourceName} lengths: {bytesArray.Length}");
        }

        bytes = bytesArray;
        return true;
    }
}
