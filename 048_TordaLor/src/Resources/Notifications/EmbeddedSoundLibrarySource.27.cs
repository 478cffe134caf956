/*
 * Publishes the sound files embedded as manifest resources of the executing assembly as a named
 * sound library, and returns their bytes on request. The constructor filters the assembly's
 * resource names by the extensions from GetDefaultExtensions and keeps their short names without
 * extension. Loading by name checks a case-insensitive byte cache first. On a miss, it builds
 * candidate full resource names from GetChangedExtensions under a lock, matches them against the
 * resource list and reads the stream. Only successful loads are cached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Captured once when the type is initialised, so the constructor and every lookup use the same
    /// snapshot of resource names.
    /// </summary>
    private static readonly string[] AllResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one cached body.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Listing all resources:\n{AllResourceNames.DumpToString()}");
        }

        var assemblyNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        ISet<string> supportedFormats = GetDefaultExtensions();
            
        // The namespace prefix is removed before testing the extension. The short name without
        // the extension is what gets kept.
        var result = AllResourceNames
            .Select(x => new { SourceName=x , InternalResourceName = x.Replace(assemblyNamespace + ".", string.Empty)})
            .Where(x => supportedFormats.Any(soundFormat =>
                string.Equals(soundFormat, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => Path.GetFileNameWithoutExtension(x.InternalResourceName))
            .ToArray();
        // Built once here; nothing later adds to or removes from this list.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(result));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{assemblyNamespace}] Loaded embedded resources:\n{result.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] body)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{sourceName}] Sound cache size: {soundCache.Count}");
        }
        // A lock-free fast path. A hit hands back the same cached array to every caller.
        if (soundCache.TryGetValue(sourceName, out body))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{sourceName}]Success[/Using cached result from soundCache]");
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{sourceName}]Checking whether {sourceName} can be loaded");
        }
        // Misses are loaded one at a time under this lock, while cache hits above still proceed
        // without it.
        lock (soundCache)
        {
            if (TryToLoadResource(sourceName, out body) && body != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{sourceName}]Resource loaded successfuly");
                }
                // Only non-null successful loads are stored, so an unknown name is searched and
                // warned about again on every call.
                soundCache[sourceName] = body;
                return true;
            }

            Log.Warn($"Failed to load resource {sourceName}");
            body = null;
        }

        return false;
    }

    private bool TryToLoadResource(string sourceName, out byte[] body)
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        var assemblyNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;

        // One candidate per extension returned by GetChangedExtensions, each prefixed with the
        // namespace so it can be compared with the full manifest names.
        var libraryName = GetChangedExtensions(sourceName).Select(x => assemblyNamespace + "." + x).ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{sourceName}\\{libraryName.DumpToString()}]Trying to mount resource {sourceName} from source library: {libraryName.DumpToString()}");
        }
        string matchingSourceName = null;
        // The break only leaves the inner loop, so the scan continues and the last matching
        // resource in AllResourceNames order is the one loaded.
        foreach (var resourceName in AllResourceNames)
        {
            foreach (var source in libraryName)
            {
                if (string.Equals(resourceName, source, StringComparison.OrdinalIgnoreCase))
                {
                    // Logged only when the match differs from the candidate in letter case.
                    if (resourceName != source)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{sourceName}]Candidate to load {resourceName} matches with source {source}: {{{resourceName} == {source}}}");
                        }
                    }
                    matchingSourceName = resourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(matchingSourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{sourceName}]No libraries to load {sourceName}");
            }
            body = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Mounting embedded resource: {matchingSourceName}");
        }
        // GetManifestResourceStream yields null when the assembly has no resource by that exact
        // name.
        var resource = assembly.GetManifestResourceStream(matchingSourceName);
        if (resource == null)
        {
            var resourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to mount resource {matchingSourceName}, available resources: {resourceNames.DumpToString()}");
            }
            body = null;
            return false;
        }

        using (resource)
        {
            // The buffer is sized to the stream's full Length, so the whole resource is held in
            // memory and later in the cache.
            var buffer = new byte[resource.Length];
            resource.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource loaded, {matchingSourceName} size: {buffer.Length}");
            }
            body = buffer;
            return true;
        }
    }
}
