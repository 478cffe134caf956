/*
 * Serves notification sounds that are embedded in the executing assembly as manifest resources.
 * The constructor builds the list of sound names once, keeping resources whose extension matches
 * one returned by GetParseExtensions and stripping the namespace and extension.
 * TryToLoadSourceByName checks a case-insensitive cache first. On a miss it calls TryGetResource
 * under a lock, which matches the candidates from ResolvePossibleResourceNames against the
 * resource names and reads the matching resource's bytes. Only successful loads are added to the
 * cache.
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
    /// Read once for the type; both the constructor and TryGetResource search this same snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one entry. Only non-null bytes from successful
    /// loads are stored here.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedResult = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> soundNames;

    public EmbeddedSoundLibrary()
    {
        #region Logging

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"List of available sound names: {ResourceNames.DumpToString()}");
        }

        #endregion

        var c_Namespace = typeof(EmbeddedSoundLibrary).Namespace;
        var parseExtensions = GetParseExtensions();
        // Example: with namespace "TordaLor.Resources.Notifications" and resource
        // "TordaLor.Resources.Notifications.ping.wav", the name becomes "ping" if ".wav" is a
        // parse extension. Replace removes every occurrence of the namespace plus dot, not just
        // the prefix. The extension comparison ignores case, and resources with other extensions
        // are left out.
        var availableResults = ResourceNames
            .Select(name => new
            {
                ResourceName = name,
                SourceName = Path.GetFileNameWithoutExtension(name.Replace($"{c_Namespace}.", string.Empty))
            })
            .Where(x => parseExtensions.Any(extension => string.Equals(extension, Path.GetExtension(x.ResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(pair => pair.SourceName)
            .ToArray();
        // The wrapped collection is never modified later, so the exposed list is fixed after
        // construction.
        soundNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableResults));

        #region Logging

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{c_Namespace}] List of resolved sound names: {availableResults.DumpToString()}");
        }

        #endregion
    }

    public override ReadOnlyObservableCollection<string> SourceName => soundNames;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] result)
    {
        #region Logging

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Checking if cache contains {sourceName}, cached size: {cachedResult.Count}");
        }

        #endregion

        // The lookup happens before the lock, so cache hits never wait on a load in progress.
        if (cachedResult.TryGetValue(sourceName, out result))
        {
            #region Logging

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Returning cached value for {sourceName}");
            }

            #endregion

            return true;
        }

        #region Logging

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound '{sourceName}' not found in cache - loading...");
        }

        #endregion


        // Loads run one at a time under the lock on the cache dictionary.
        lock (cachedResult)
        {
            if (!TryGetResource(sourceName, out result) || result == null)
            {
                Log.Warn($"Failed to get resource by name {sourceName}");
                // Overwrites any value TryGetResource left, so every failure reports null.
                result = null;
                return false;
            }

            #region Logging

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Got resource {sourceName}");
            }

            #endregion

            cachedResult[sourceName] = result;
            return true;
        }
    }

    private bool TryGetResource(string sourceName, out byte[] result)
    {
        var c_Namespace = typeof(EmbeddedSoundLibrary).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate is prefixed with the namespace so it can be compared against full
        // manifest resource names.
        var possibleNames = ResolvePossibleResourceNames(sourceName).Select(x => $"{c_Namespace}.{x}").ToArray();
        #region Logging

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resolved possible names: {possibleNames.DumpToString()}");
        }

        #endregion
        string actualResourceStreamName = null;
        // Matching ignores case, and a case difference is only logged. The break leaves only the
        // inner loop, so if several resources match, the last matching one in ResourceNames is
        // used.
        foreach (var availableResourceName in ResourceNames)
        {
            foreach (var sourceNamePossibleName in possibleNames)
            {
                if (!string.Equals(availableResourceName, sourceNamePossibleName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (availableResourceName != sourceNamePossibleName)
                {
                    #region Logging

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"'{availableResourceName}' does not equal '{sourceNamePossibleName}'");
                    }

                    #endregion
                }

                actualResourceStreamName = availableResourceName;
                break;
            }
        }

        if (string.IsNullOrEmpty(actualResourceStreamName))
        {
            #region Logging

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to resolve actual resource name for key {sourceName}");
            }

            #endregion
            result = default;
            return false;
        }

        #region Logging

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resolved acutal resource name: {actualResourceStreamName}");
        }

        #endregion

        // The using declaration disposes the stream when the method returns.
        using var resourceStream = assembly.GetManifestResourceStream(actualResourceStreamName);
        if (resourceStream == null)
        {
            // Fetched again only so the log message can list what the assembly actually contains.
            var availableNames = assembly.GetManifestResourceNames();
            #region Logging

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load resource stream for resource {actualResourceStreamName}, available names: {availableNames.DumpToString()}");
            }

            #endregion

            result = default;
            return false;
        }

        // The buffer is sized to the stream's full length before the read.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);
        #region Logging

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loaded resource {actualResourceStreamName}, size {buffer.Length}");
        }

        #endregion

        result = buffer;
        return true;
    }
}
