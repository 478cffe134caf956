/*
 * Lists and loads notification sounds stored as manifest resources under the SoundLibrary folder
 * of this class's namespace. The constructor scans the assembly's resource names and keeps those
 * with supported extensions as the observable list of source names. TryToLoadSourceByName answers
 * from a case-insensitive byte cache. On a miss it calls TryToLoadFromResources under a lock,
 * which turns the sound name into candidate resource names, finds a matching embedded resource and
 * reads it into a byte array that is then cached.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Resource names are read once, when the type is initialized, and are shared by the
    /// constructor and every lookup.
    /// </summary>
    private static readonly string[] EmbeddedResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> knownSourceNames;
    /// <summary>
    /// Keys compare ignoring case, so "Ding" and "ding" share one cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found following embedded resources:\n\t{EmbeddedResourceNames.DumpToString()}");
        }

        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // A source name is the resource name with the namespace plus ".SoundLibrary." prefix
        // removed and the extension dropped. Only resources whose extension is in the supported
        // list are kept.
        var sourceNames = (from resourceName in EmbeddedResourceNames select new {InternalResourceName = resourceName, SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace(resourceNamespace + ".SoundLibrary.", string.Empty))} into resource where supportedExtensions.Any(x=> string.Equals(x, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)) select resource.SourceName).ToArray();
        // For example, if .wav is a supported extension,
        // "TordaLor.Resources.Notifications.SoundLibrary.Ding.wav" is listed as "Ding". The list
        // is wrapped read-only and is not changed after construction.
        knownSourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound library source redefined: {resourceNamespace}, embedded sounds:\n\t{sourceNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => knownSourceNames;

    public override bool TryToLoadSourceByName(string soundName, out byte[] resourceBytes)
    {
        var result = default(bool);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Look through cache for sound: {soundName}, cache: {soundCache.Count}");
        }
        // This fast path runs without the lock. A hit returns the cached array itself, so all
        // callers share one instance.
        if (soundCache.TryGetValue(soundName, out resourceBytes))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Sound found: {soundName}");
            }
            return true;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound not found in cache: {soundName}, loading from disk");
        }

        // Loads after a miss run one at a time. The cache is not checked again inside the lock, so
        // a thread that missed earlier reloads the resource and overwrites the entry.
        lock (soundCache)
        {
            byte[] loadedBytes;
            if (!TryToLoadFromResources(soundName, out loadedBytes) || loadedBytes == null)
            {
                Log.Warn($"Asked to load sound {soundName}, but it is not found in embedded resources");
                resourceBytes = null;
                result = false;
            }
            else
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Sound loaded successfully: {soundName}");
                }
                // Only successful loads are cached, so a missing sound is searched for again and
                // logs a warning on every call.
                soundCache[soundName] = loadedBytes;
                resourceBytes = loadedBytes;
                result = true;
            }
        }
        return result;
    }
    
    private bool TryToLoadFromResources(string soundName, out byte[] resourceBytes)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;

        // Each candidate file name from the base class gets the same namespace plus
        // ".SoundLibrary." prefix used when building source names, so it can be compared with full
        // manifest resource names.
        var candidateNames = GetFileNamesWithExtensions(soundName)
            .Select(x => $"{resourceNamespace}.SoundLibrary.{x}")
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Available resource names:\n\r{candidateNames.DumpToString()}");
        }

        string matchedResourceName = null;
        // The break below leaves only the inner loop, so scanning continues and the last embedded
        // name that equals any candidate, ignoring case, is the one kept.
        foreach (var embeddedResourceName in EmbeddedResourceNames)
        {
            string candidateName = null;
            for (var i = 0; i < candidateNames.Length; i++)
            {
                candidateName = candidateNames[i];
                if (!string.Equals(candidateName, embeddedResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // This branch is reached only when the names differ by case alone. The embedded
                // spelling is kept because the resource stream is opened by that exact name.
                if (embeddedResourceName != candidateName)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Matching resource names: {embeddedResourceName} <==> {candidateName}");
                    }
                }
                matchedResourceName = embeddedResourceName;
                break;
            }
        }

        if (string.IsNullOrEmpty(matchedResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Could not find egg sound \"{soundName}\" in library");
            }
            resourceBytes = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found matching embedded resource for sound: {matchedResourceName}");
        }

        var resourceStream = assembly.GetManifestResourceStream(matchedResourceName);

        // GetManifestResourceStream returns null when no resource has the given name.
        if (resourceStream == null)
        {
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Couldn't load sound resource with internal path: {matchedResourceName}, available resources: {availableResources.DumpToString()}");
            }
            resourceBytes = null;
            return false;
        }

        using var stream = resourceStream;
        // The buffer is sized from the stream's Length and filled by a single Read call. The using
        // declaration disposes the stream when the method returns.
        var buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound {matchedResourceName} found in library, buffer length: {buffer.Length}");
        }

        resourceBytes = buffer;
        return true;
    }
}
