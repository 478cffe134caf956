/*
 * Serves notification sounds stored as manifest resources in the executing assembly, listing their
 * short names and returning their bytes on request. The resource name list is read once into a
 * static array, and the constructor derives short names from the resources whose extension is in
 * the list returned by PrepareWaveFileExtensions. TryToLoadSourceByName first checks a
 * case-insensitive cache. On a miss it takes a lock, resolves the short name to a stored resource
 * name through candidate names, reads the whole stream into a byte array and caches it. Failed
 * lookups are not cached, so each retry searches again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Audio.Services;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySource, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    private readonly ReadOnlyObservableCollection<string> soundNames;
    /// <summary>
    /// Keys are compared ignoring case, so "Ping" and "ping" share one entry. The dictionary is
    /// also the lock object for loads.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> sourceCash = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The constructor's name listing and every lookup both compare against this one snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"All resources: {ResourceNames.DumpToString()}");
        }

        var locale = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = PrepareWaveFileExtensions();
        // The namespace prefix is stripped and then the extension is dropped. For example,
        // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only resources whose
        // extension is in the prepared list are kept.
        var names = ResourceNames
            .Select(name => new {InternalResourceName = name, SourceName = Path.GetFileNameWithoutExtension(name.Replace($"{locale}.", string.Empty))})
            .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The inner collection is not kept anywhere else, so no names are added after
        // construction.
        soundNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{locale}] External sources: {names.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => soundNames;

    public override bool TryToLoadSourceByName(string resourceName, out byte[] buffer)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading sound from external source: {resourceName} (cached: {sourceCash.Count})");
        }

        // Lock-free fast path. A hit hands out the cached array itself, so every caller gets the
        // same buffer instance.
        if (sourceCash.TryGetValue(resourceName, out buffer))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded sound from cash: {resourceName}");
            }
            return true;
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading sound from embedded resource: {resourceName}");
        }

        // Misses are loaded one at a time under this lock.
        lock (sourceCash)
        {
            if (TryGetInternalResourceByName(resourceName, out var resource) && resource != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Storing sound to cache: {resourceName}");
                }
                sourceCash[resourceName] = resource;
                buffer = resource;
                return true;
            }
            else
            {
                Log.Warn($"Failed to load internal sound resource by name {resourceName}");
            }
        }
        // Reached only when no resource was found or read, so callers get null alongside false.
        buffer = null;
        return false;
    }

    private bool TryGetInternalResourceByName(string resourceName, out byte[] buffer)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var locale = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each candidate gets the namespace prefix, so a candidate such as "ping.wav" becomes
        // "TordaLor.Resources.Notifications.ping.wav", the same form as the stored names.
        var resourceCandidates = PrepareWaveFileResourceCandidates(resourceName)
            .Select(x => $"{locale}.{x}")
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"All resource candidates: {resourceCandidates.DumpToString()}");
        }

        var externalName = (string) null;
        // Each stored name is tested against every candidate, ignoring case. The break leaves only
        // the inner loop, so the scan continues and the last matching stored name is the one used.
        foreach (var externalResourceName in ResourceNames)
        {
            foreach (var resourceCandidate in resourceCandidates)
            {
                if (string.Equals(resourceCandidate, externalResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    // This logs only when a match differs from the candidate in letter case.
                    if (externalResourceName != resourceCandidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Found resource candidate by name {externalResourceName}: {resourceCandidate}");
                        }
                    }

                    externalName = externalResourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(externalName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load internal sound resource by name {resourceName}, no candidate was found");
            }
            buffer = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading resource {externalName}");
        }

        // Opens the stream by the exact stored name found above rather than by the candidate,
        // which may differ in case.
        var resourceStream = assembly.GetManifestResourceStream(externalName);
        if (resourceStream == null)
        {
            var allResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource {externalName} not found among embedded resources: {allResources.DumpToString()}");
            }

            buffer = null;
            return false;
        }

        // The stream is disposed when the method returns. The buffer is sized from the stream's
        // Length and filled by a single Read call.
        using var streaming = resourceStream;
        var returnBuffer = new byte[streaming.Length];
        streaming.Read(returnBuffer, 0, returnBuffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loaded resource {externalName}, bytes: {returnBuffer.Length}");
        }

        buffer = returnBuffer;
        return true;
    }
}
