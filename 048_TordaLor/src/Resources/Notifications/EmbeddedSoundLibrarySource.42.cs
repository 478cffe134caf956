/*
 * Serves notification sounds that are stored as manifest resources in the executing assembly. The
 * constructor keeps the resources whose extension is supported, strips this class's namespace and
 * the extension from each, and exposes the remaining names as a read-only observable collection.
 * TryToLoadSourceByName returns the bytes for a given name. It reads the resource on the first
 * request for that name and caches the result, matching names without regard to case. To find the
 * resource, it builds namespace-prefixed candidate names from the base class's file names and
 * matches them against the resource list, also ignoring case.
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
    /// The resource list is read once per type and shared by every instance, by the constructor and
    /// by the loading code.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    /// <summary>
    /// Keys compare ignoring case, so "Beep" and "beep" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundCache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> knownSounds;

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug($@"Using asm info for resolving embedded resources:
{ResourceNames.DumpToString()}");

        var resourcesNamesPrefix = typeof(EmbeddedSoundLibrarySource).Namespace;
        var allowedExtensions = GetSupportedExtensions();
        var soundNames = ResourceNames
                         .Select(x => new {
                             InternalResourceName = x,
                             SourceName = Path.GetFileNameWithoutExtension(x.Replace(resourcesNamesPrefix + @".", string.Empty))
                         })
                         .Where(x => allowedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                         .Select(x => x.SourceName)
                         .ToArray();
        knownSounds = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundNames));
        if (Log.IsDebugEnabled) Log.Debug($@"""{resourcesNamesPrefix}"" embedded sounds:
{soundNames.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => knownSounds;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
    {
        if (Log.IsDebugEnabled) Log.Debug($"Resolving sound by name: {name}, internal cache size: {soundCache.Count}");
        // A cache hit returns without taking the lock. Only the loading path is serialized.
        if (!soundCache.TryGetValue(name, out resourceData))
        {
            if (Log.IsDebugEnabled) Log.Debug($@"Loading sound {name}");
            lock (soundCache)
            {
                // A failed or null load is not cached, so an unknown name is searched again on
                // every call.
                if (!TryToLoadFromResources(name, out var soundData) || soundData == null)
                {
                    Log.Warn($@"Could not find sound type {name}");
                    resourceData = null;
                    return false;
                }

                if (Log.IsDebugEnabled) Log.Debug($@"Inserted sound to internal cache: {name}");
                soundCache[name] = soundData;
                resourceData = soundData;
                return true;
            }
        }
        else
        {
            if (Log.IsDebugEnabled) Log.Debug($@"Using sound {name} from internal cache");
            return true;
        }
    }

    private bool TryToLoadFromResources(string name, out byte[] resourceData)
    {
        var soundNamespacePrefix = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate file name for the requested sound, as supplied by the base class, is
        // turned into a full resource name by prefixing this namespace.
        var allowedExtensions = GetFileNamesWithExtensions(name).Select(x => $@"{soundNamespacePrefix}.{x}").ToArray();

        if (Log.IsDebugEnabled) Log.Debug($@"Searching for sound in {allowedExtensions.DumpToString()}...");
        string resourceName = null;
        // The loop never breaks, so when several resources match, the last one in ResourceNames is
        // chosen.
        foreach (var availableResourceName in ResourceNames)
        {
            var possibleResourceName = allowedExtensions.FirstOrDefault(x => string.Equals(availableResourceName, x, StringComparison.OrdinalIgnoreCase));
            if (possibleResourceName == null) continue;

            // This check only adds a log entry when the match differs from the candidate in letter
            // case.
            if (availableResourceName != possibleResourceName)
                if (Log.IsDebugEnabled)
                    Log.Debug($@"Resource name match found: {availableResourceName} vs {possibleResourceName}, ignoring case");

            resourceName = availableResourceName;
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled) Log.Debug($@"Could not find sound ""{name}""");
            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($@"Found sound: {resourceName}, loading...");
        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var resources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($@"Could not find resource {resourceName}, available resources: {resources.DumpToString()}");
            resourceData = null;
            return false;
        }

        // The using declaration disposes the stream when the method returns.
        using var stream = resourceStream;
        // The buffer is sized from the stream's Length, and one Read call fills it.
        var soundData = new byte[stream.Length];
        stream.Read(soundData, 0, soundData.Length);
        if (Log.IsDebugEnabled) Log.Debug($"Loaded sound data from {resourceName}, size: {soundData.Length}");
        resourceData = soundData;

        return true;
    }
}
