/*
 * Serves notification sounds stored as manifest resources in the executing assembly, listing their
 * friendly names and returning their bytes on request. The constructor filters the shared static
 * list of resource names by supported extension and publishes the names without namespace prefix
 * or extension. TryToLoadSourceByName checks a case-insensitive cache first. On a miss it calls
 * TryToLoadResource under a lock; that method maps the name to candidate resource names, finds a
 * case-insensitive match and reads the whole stream into a byte array, which is then cached.
 * Failed loads are not cached, so each later request for that name searches again.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Created with OrdinalIgnoreCase in the constructor, so "alert" and "Alert" share one entry;
    /// only successfully loaded sounds are stored here.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cacheBySoundFriendlyName;

    /// <summary>
    /// Read once per type and shared by all instances; both the constructor's name list and every
    /// lookup search this same snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        var @namespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetDefaultExtensions();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Embedded resource names: {ResourceNames.DumpToString()}");
        }

        // The friendly name drops the namespace prefix and the extension, e.g.
        // "TordaLor.Resources.Notifications.Alert.wav" becomes "Alert"; resources with other
        // extensions are not listed.
        var lookup = ResourceNames.Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(@namespace + @".", string.Empty)) }).
            Where(x => supportedExtensions.Any(e => string.Equals(e, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase))).
            ToArray();

        // The collection is filled once here and never changed, so observers see no later updates.
        SourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(lookup.Select(x => x.SourceName)));

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"[{@namespace}] Supported sources: {SourceName.DumpToString()}");
        }

        cacheBySoundFriendlyName = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    }

    public override ReadOnlyObservableCollection<string> SourceName { get; }

    public override bool TryToLoadSourceByName(string sourceName, out byte[] result)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Loading image from cache: ""{sourceName}""...({cacheBySoundFriendlyName.Count}) content");
        }
        // This read takes no lock; a hit returns the shared cached array itself.
        if (cacheBySoundFriendlyName.TryGetValue(sourceName, out result))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Found cached sound by name ""{sourceName}"", returning");
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Cache miss for image resource ""{sourceName}"", going to cache it...");
        }
        // Misses are serialized on the dictionary instance, so only one thread runs
        // TryToLoadResource at a time.
        lock (cacheBySoundFriendlyName)
        {
            if (TryToLoadResource(sourceName, out var imageBytes) && imageBytes != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Caching image by name ""{sourceName}""");
                }
                    // The indexer overwrites any existing entry for this key instead of throwing
                    // on a duplicate.
                    cacheBySoundFriendlyName[sourceName] = imageBytes;
                result = imageBytes;
                    
                return true;
            }

            Log.Warn($@"Failed to caching ""{sourceName}"" resource");
            result = null;
            return false;
        }
    }

    private bool TryToLoadResource(string sourceName, out byte[] value)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate file name from the base helper gets the namespace prefix, e.g. a
        // candidate "Alert.wav" becomes "TordaLor.Resources.Notifications.Alert.wav".
        var resourceNames = GetFileNamesWithAlternateExtensions(sourceName)
            .Select(n => $@"{typeof(EmbeddedSoundLibrarySource).Namespace}.{n}")
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Loading resource from: {resourceNames.DumpToString()}");
        }
            
        string resourceName = default;
            
        // The break ends only the inner loop, so every resource is checked and a later match
        // replaces an earlier one. The kept value is the resource's own spelling, which is what
        // GetManifestResourceStream is given.
        foreach (var resourceSample in ResourceNames)
        {
            foreach (var candidateName in resourceNames)
            {
                if (string.Equals(candidateName, resourceSample, StringComparison.OrdinalIgnoreCase))
                {
                    if (resourceSample != candidateName && Log.IsDebugEnabled)
                    {
                        Log.Debug($@"Resource ""{resourceSample}"" matched requested name ""{candidateName}"" ignoring case");
                    }

                    resourceName = resourceSample;
                    break;
                }
            }
        }
            
        // Still null when no resource matched any candidate.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Failed to find resource by name ""{sourceName}""");
            }
            value = default;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Found resource: {resourceName}");
        }
            
        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            // The names are fetched again only to include them in the debug message.
            var resourceNamesOrder = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Failed to find resource : {resourceName}, available resources: {resourceNamesOrder.DumpToString()}");
            }
            value = default;
            return false;
        }

        using var stream = resourceStream;
        // The buffer is sized from the stream's Length, and a single Read call fills it.
        var imageBytes = new byte[stream.Length];
        stream.Read(imageBytes, 0, imageBytes.Length);

        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Image ""{resourceName}"" was read into the byte[] with length: {imageBytes.Length}");
        }

        value = imageBytes;
        return true;
    }
}
