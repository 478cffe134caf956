/*
 * Exposes sound files embedded as manifest resources in this assembly, listed by short name and
 * loaded as byte arrays. The constructor filters the manifest names by the extensions from
 * PrepareHandledExtensions and publishes them as a read-only list. TryToLoadSourceByName answers
 * from a case-insensitive cache first and only takes a lock to search the manifest and read a
 * resource on a miss. TryLoadFromAssemblyResource matches the namespace-qualified candidates from
 * PrepareResourceNames against the manifest names, ignoring case, and reads the whole stream.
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
    /// Keys ignore case, so "Ping" and "ping" share one entry. The dictionary also serves as the
    /// lock object for loading.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceNames;
        
    /// <summary>
    /// Read once per type. Both the constructor's listing and every lookup search this snapshot
    /// rather than querying the assembly again.
    /// </summary>
    private static readonly string[] AllManifestResourceNames = (Assembly.GetExecutingAssembly().GetManifestResourceNames());

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
            Log.Debug($@"All resources: {AllManifestResourceNames.DumpToString()}");
            
        var namespaceName = GetType().Namespace;
        var handledExtensions = PrepareHandledExtensions();
        // For example, "TordaLor.Resources.Notifications.ping.wav" becomes "ping.wav", and is kept
        // as "ping" if ".wav" is among the handled extensions. Replace removes the prefix wherever
        // it occurs, not only at the start.
        var allowedResources = AllManifestResourceNames
            .Select(x => new {SourceName = x, InternalResourceName = x.Replace(namespaceName + @".", string.Empty)})
            .Where(x => handledExtensions.Any(z => string.Equals(z, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => Path.GetFileNameWithoutExtension(x.InternalResourceName))
            .ToArray();
        // Holds shortened names without the namespace prefix and extension.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(allowedResources));
        if (Log.IsDebugEnabled)
            Log.Debug($@"Allowed resources in {namespaceName}:\n{allowedResources.DumpToString()}");
    }
        
    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string soundResourceKey, out byte[] result)
    {
        if (Log.IsDebugEnabled)
            Log.Debug($@"Trying to load source from embedded resources by key: {soundResourceKey}, total resources in cache: {resourceCache.Count}");
            
        // Cache hits are served without taking the lock.
        if (resourceCache.TryGetValue(soundResourceKey, out result))
        {
            if (Log.IsDebugEnabled)
                Log.Debug($@"Sound has been found in cache: {soundResourceKey}");
            return true;
        }

        if (Log.IsDebugEnabled)
            Log.Debug($@"Sound {soundResourceKey} is not in cache, loading from embedded resources...");
            
        // Loads are serialized, but there is no re-check of the cache here, so concurrent misses
        // for one key each reload it. The last load to finish overwrites the entry.
        lock (resourceCache)
        {
            // Failures are not cached, so a missing key is searched again on every call.
            if (!TryLoadFromAssemblyResource(soundResourceKey, out var bytes) || bytes == null)
            {
                Log.Warn($@"Cannot find sound by key: {soundResourceKey}"); 
                result = default;
                return false;
            }
            if (Log.IsDebugEnabled)
                Log.Debug($@"Embedded resource has been loaded for source: {soundResourceKey}"); 

            resourceCache[soundResourceKey] = bytes;
            result = bytes;
            return true;
        }
    }

    private bool TryLoadFromAssemblyResource(string soundResourceKey, out byte[] result)
    {
        var callingAssembly = Assembly.GetExecutingAssembly();
        // Each candidate gets the namespace prefix because manifest names are namespace-qualified,
        // e.g. "TordaLor.Resources.Notifications." plus the name.
        var resourceCandidates = PrepareResourceNames(soundResourceKey)
            .Select(x => $"{GetType().Namespace}.{x}")
            .ToArray();
        if (Log.IsDebugEnabled)
            Log.Debug($@"Searching for an embedded resource with names: {resourceCandidates.DumpToString()}...");
        string resourceNameIgnoreCase = null;
        // The break only leaves the inner loop, so the scan continues. If several manifest names
        // match a candidate, the last one in manifest order wins.
        foreach (var resourceName in AllManifestResourceNames)
        {
            foreach (var candidate in resourceCandidates)
            {
                if (!string.Equals(candidate, resourceName, StringComparison.OrdinalIgnoreCase))
                    continue;
                // This branch exists only to log matches that differ in case.
                if (resourceName != candidate)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($@"case-insensitive match found '{resourceName}' != '{candidate}'");
                }
                resourceNameIgnoreCase = resourceName;
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceNameIgnoreCase))
        {
            if (Log.IsDebugEnabled)
                Log.Debug($@"No matching resource found for key: {soundResourceKey}");
            result = default;
            return false;
        }

        if (Log.IsDebugEnabled)
            Log.Debug($@"Found matching resource key: {resourceNameIgnoreCase}, trying to load bytes...");
        // This can still fail after a name matched, so the current manifest list is fetched again
        // for the log.
        var resourceStream = callingAssembly.GetManifestResourceStream(resourceNameIgnoreCase);
        if (resourceStream == null)
        {
            var resourceNames = callingAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
                Log.Debug($@"No resource has been found by key: {resourceNameIgnoreCase} in any of {resourceNames.DumpToString()}");
            result = default;
            return false;
        }
        
        using (resourceStream)
        {
            // The buffer is sized from the stream's Length and filled with a single Read call.
            var buffer = new byte[resourceStream.Length];
            resourceStream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
                Log.Debug($@"Resource key: {resourceNameIgnoreCase} has been found, result: {buffer.Length} byte(s)");
            result = buffer;
            return true;
        }
    }
}
