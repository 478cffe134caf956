/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named sound
 * library. The constructor scans the resource names once, keeps those whose extension is a
 * supported format, and publishes their short names as a read-only collection. Loading by name
 * first checks a case-insensitive byte cache. On a miss, it searches the manifest names under a
 * lock for a namespace-prefixed candidate built by the base class, reads that stream into a byte
 * array and caches it.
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
    /// <summary>
    /// Captured once for the type, so both name discovery in the constructor and the lookups in
    /// TryGetContents match against this same snapshot.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Holds loaded bytes keyed by the requested name with case ignored, so "ping" and "Ping" share
    /// one cache entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> contents = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug($"🔊 All embedded sounds:" + ResourceNames.DumpToString());
        
        // This namespace is the prefix that is stripped from resource names here and added back to
        // candidate names in TryGetContents.
        var resourceNamespace = GetType().Namespace;
        var extensions = GetSupportedFormatExtensions();
        
        // Sound names are the resource names with the namespace prefix and extension removed. For
        // example, "TordaLor.Resources.Notifications.Ping.wav" becomes "Ping". A resource is kept
        // only if its extension is one of the supported formats, compared ignoring case.
        var soundNames = ResourceNames
                         .Select(x => new ResourceAlias<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + ".", string.Empty))))
                         .Where(x => extensions.Any(e => string.Equals(e, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                         .Select(x => x.SourceName)
                         .ToArray();
        // The list is filled once here, and nothing in this class adds to or removes from it
        // afterwards.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundNames));
        if (Log.IsDebugEnabled) Log.Debug($"🔊 Total sounds discovered for {resourceNamespace}: {soundNames.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        var result = default(bool);
        if (Log.IsDebugEnabled) Log.Debug($"🔊 Try to load embedded sound {name}, {contents.Count} cached");
        // This is the fast path, taken without the lock, because ConcurrentDictionary reads are
        // safe alongside concurrent writes.
        if (contents.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled) Log.Debug($"🔊 Sound {name} is cached in the audio file cache, no need to initialize");
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug($"🔊 Initializing content for embedded sound {name}");
        // The lock serialises loading but does not re-check the cache, so two callers that both
        // missed will each read the resource, and the later one overwrites the entry.
        lock (contents)
        {
            if (!TryGetContents(name, out var loadedContent) || loadedContent == null)
            {
                Log.Warn($"🔊 Failed to initialize content for embedded sound {name}");
                data = null;
                return false;
            }

            if (Log.IsDebugEnabled) Log.Debug($"🔊 Initialized content for embedded sound {name}");
            contents[name] = loadedContent;
            data = loadedContent;
            result = true;
        }

        return result;
    }

    private bool TryGetContents(string name, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        
        // Candidates get the same namespace prefix as the manifest names, such as
        // "TordaLor.Resources.Notifications.Ping.wav".
        var supportedResourcePaths = GetSupportedFileNames(name).Select(x => $"{GetType().Namespace}.{x}").ToArray();
        if (Log.IsDebugEnabled) Log.Debug($"🔊 Trying to locate embedded sound amongst (software mapping) system resources: {supportedResourcePaths.DumpToString()}");
        var fullResourceName = default(string);
        // Every manifest name is compared with every candidate. The break only exits the inner
        // loop, so when several resources match, the last one in ResourceNames is chosen.
        foreach (var resourceName in ResourceNames)
        {
            foreach (var supportedPath in supportedResourcePaths) 
            {
                if (string.Equals(supportedPath, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    // This is reached only when the names match ignoring case but differ in case,
                    // for example "ping.WAV" against "Ping.wav".
                    if (resourceName != supportedPath)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"🔊 Found matching resource name: {resourceName} & {supportedPath} ");
                    }
                    fullResourceName = resourceName;
                    break;
                }
            }
        }
        
        if (string.IsNullOrEmpty(fullResourceName))
        {
            if (Log.IsDebugEnabled) Log.Debug($"🔊 Could not find embedded resource {name} amongst candidates");
            data = null;
            return false;
        }
        
        if (Log.IsDebugEnabled) Log.Debug($"🔊 Found full resource name: {fullResourceName}");
        
        // If this returns null, the result is false and the full list of resource names is logged.
        var resource = assembly.GetManifestResourceStream(fullResourceName);
        if (resource == null)
        {
            var allResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"🔊 Specified audio source {fullResourceName} could not be found, other available resources: {allResources.DumpToString()}");
            data = null;
            return false;
        }

        using (resource)
        {
            // The buffer is sized from the stream's Length and filled by a single Read call.
            var result = new byte[resource.Length];
            resource.Read(result, 0, result.Length);
            if (Log.IsDebugEnabled) Log.Debug($"📕 Successfully loaded audio source {fullResourceName}, length: {result.Length}");
            data = result;
            return true;
        }
    }
}
