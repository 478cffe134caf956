/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named sound
 * library. The constructor keeps each resource whose extension is one of the supported ones,
 * strips the namespace-plus-".Notifications." prefix and the extension, and publishes the
 * resulting short names as a read-only list. TryToLoadSourceByName returns bytes from a
 * case-insensitive cache. On a miss it calls TryToLoadResource under a lock, which matches the
 * candidate file names against the resource names and reads the whole stream. Failed loads are not
 * cached, so a retry reads again.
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
    /// Captured once per process; both the constructor's filtering and every lookup compare against
    /// this snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
            Log.Debug("Embedded resources: " + ResourceNames.DumpToString());

        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var allowedExtensions = GetSupportedExtensions();
        // For example, "TordaLor.Resources.Notifications.Notifications.ding.wav" loses its prefix
        // to become "ding.wav" and is published as "ding". It is kept only if its extension
        // matches a supported one, ignoring case.
        var data = ResourceNames.Select(resource => new ResourceMapping<string, string>(resource, Path.GetFileNameWithoutExtension(resource.Replace($"{namespaceName}.Notifications.", string.Empty))))
            .Where(resource => allowedExtensions.Any(ext => string.Equals(ext, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(resource => resource.SourceName)
            .ToArray();

        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(data));
            
        if (Log.IsDebugEnabled)
            Log.Debug($"{namespaceName}] available sounds: {data.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        if (Log.IsDebugEnabled)
            Log.Debug($"[EmbeddedSounds.TryToLoadSourceByName] loading {name}(total sounds embedded: {cache.Count})");

        // This fast path takes no lock.
        if (cache.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"[EmbeddedSounds.TryToLoadSourceByName] Got cached {name}");
            return true;
        }

        if (Log.IsDebugEnabled)
            Log.Debug($"[EmbeddedSounds.TryToLoadSourceByName] no cached value for {name}, reading from resource...");
        // The cache is not checked again inside the lock, so a caller that waited here reads the
        // resource itself and overwrites the entry with the same bytes.
        lock (cache)
        {
            // A null buffer counts as a failure just like a false return, and neither is cached.
            if (!TryToLoadResource(name, out var data) || data == null)
            {
                Log.Warn($"Failed to load predefined sound - {name}");
                return false;
            }

            if (Log.IsDebugEnabled)
                Log.Debug($"[EmbeddedSounds.TryToLoadSourceByName] Resource loaded - {name}");

            cache[name] = data;
            resource = data;
            return true;
        }

    }

    private bool TryToLoadResource(string name, out byte[] resourceData)
    {
        var currentAssembly = Assembly.GetExecutingAssembly();
        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each candidate file name is prefixed the same way the constructor strips names, so the
        // comparison is against full resource names.
        var candidateNames = GetCandidateFileNames(name)
            .Select(fileName => namespaceName + ".Notifications." + fileName).ToArray();
        if (Log.IsDebugEnabled)
            Log.Debug("[EmbeddedSounds.TryToLoadSourceByName] Extensions allowed: " + candidateNames.DumpToString());
        string resourceName = null;
        // The break exits only the inner loop, so the outer loop continues, and a later resource
        // that also matches replaces resourceName.
        foreach (var resource in ResourceNames)
        foreach (var candidate in candidateNames)
        {
            if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                continue;
            // This logs only when the match differs in letter case alone.
            if (resource != candidate && Log.IsDebugEnabled)
                Log.Debug($"[EmbeddedSounds.TryToLoadSourceByName] Resource {resource} == {candidate}");
            resourceName = resource;
            break;
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"Requested resource is not recognized - {name}");
            resourceData = default;

            return false;
        }

        if (Log.IsDebugEnabled)
            Log.Debug($"[EmbeddedSounds.TryToLoadSourceByName] Loading resource {resourceName}");

        // A null stream is handled below instead of throwing.
        var stream = currentAssembly.GetManifestResourceStream(resourceName);
        if (stream == default)
        {
            var allNames = currentAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
                Log.Debug($"Resource {resourceName} was not found, total embedded resources: {allNames.DumpToString()}");
            resourceData = default;

            return false;
        }

        using (stream)
        {
            // The buffer is sized to the stream's full length and filled by a single Read call.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);

            if (Log.IsDebugEnabled)
                Log.Debug($"[EmbeddedSounds.TryToLoadSourceByName] Resource {resourceName} loaded, length: {bytes.Length}");
            resourceData = bytes;

            return true;
        }
    }
}
