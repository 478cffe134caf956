/*
 * Lists the sound files embedded in this assembly and returns their bytes by name. The constructor
 * scans the assembly's resource names once and shows those with a supported extension as short
 * display names. TryToLoadSourceByName checks a case-insensitive cache first. On a miss it loads
 * under a lock through TryToLoadSourceByNameInternal, which maps the name to full resource names
 * and reads the matching stream. Loaded bytes stay in the cache for the life of the instance.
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

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySource, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once when the type is first used, and shared by the constructor's listing and by every
    /// lookup.
    /// </summary>
    private static readonly string[] SourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Available resources: {SourceNames.DumpToString()}");
        }
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        // The extensions come from the base class; a resource whose extension is not among them is
        // hidden from SourceName.
        var extensions = GetSupportedExtensions();
        // The display name drops the namespace prefix and the extension, e.g.
        // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only resources whose
        // extension the player supports are listed.
        var sources = SourceNames
            .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(ns + ".", string.Empty)) })
            .Where(x => extensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();

        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sources));
        if (Log.IsDebugEnabled) Log.Debug($"[{ns}] Discovered resources: {sources.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] source)
    {
        if (Log.IsDebugEnabled) Log.Debug($"[Start] Loading sound by name from cache (source: {name}, current total cache size: {cache.Count})");
        // The first check is made without the lock, so calls that hit the cache never wait on a
        // load in progress.
        if (cache.TryGetValue(name, out source))
        {
            if (Log.IsDebugEnabled) Log.Debug($"[Success] Sound retrieved from cache by name: {name}");
            return true;
        }
            
        if (Log.IsDebugEnabled) Log.Debug($"[In progress] Sound not found in cache ({name}), loading it by name");
        // Loads run one at a time. Two callers that both missed can still each load the same
        // sound; the indexer below overwrites the entry rather than throwing on a duplicate.
        lock (cache)
        {
            // A load that reports success but yields null counts as a failure and is never cached.
            if (!TryToLoadSourceByNameInternal(name, out var loadedFile) || loadedFile == null)
            {
                Log.Warn($"[Failed] Failed to load sound by name from resources ({name})");
                source = null;
                return false;
            }
            if (Log.IsDebugEnabled) Log.Debug($"[2/2] Adding sound to cache: {name}");
            cache[name] = loadedFile;
            source = loadedFile;
        }
        return true;
    }

    private bool TryToLoadSourceByNameInternal(string name, out byte[] source)
    {
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        // The base class turns the name into file names, and each is prefixed with the namespace
        // to form full resource names. For example, "ping" could become
        // "TordaLor.Resources.Notifications.ping.wav".
        var extensions = GetPossibleFileNames(name).Select(x => ns + "." + x).ToArray();
        var currentAssembly = Assembly.GetExecutingAssembly();
        if (Log.IsDebugEnabled) Log.Debug($"Looking up sound in resources, candidates: {extensions.DumpToString()}");
        string extensionWithDefaultSound = null;
        // The break only leaves the inner loop, so the scan goes on. The last resource name that
        // matches any candidate (ignoring case) is the one used.
        foreach (var sourceName in SourceNames)
        {
            foreach (var requestExtension in extensions)
            {

                if (!string.Equals(sourceName, requestExtension, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                    
                // The names compared equal ignoring case but differ in letter case; this is logged
                // and still accepted.
                if (sourceName != requestExtension)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Resource extension matching algorithm picked up non-exact match: {sourceName} vs {requestExtension}");
                }
                extensionWithDefaultSound = sourceName;
                break;
            }
        }
        if (string.IsNullOrEmpty(extensionWithDefaultSound))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Failed to find sound in resources by name {name}");
            source = default;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($"[1/3] sound resource found in resources: {extensionWithDefaultSound}");

        var resourceName = currentAssembly.GetManifestResourceStream(extensionWithDefaultSound);
        // A null stream means the resource could not be opened, and it is reported as not found.
        if (resourceName == null)
        {
            var allResources = currentAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Resource not found by name in assembly resources: {extensionWithDefaultSound}, available resources: {allResources.DumpToString()}");
            
            source = default;
            return false;
        }
        using var stream = resourceName;
        // The buffer is sized from the stream's full length and filled in a single Read.
        var fileContents = new byte[stream.Length];
        stream.Read(fileContents, 0, fileContents.Length);
        if (Log.IsDebugEnabled) Log.Debug($"Loaded sound from resource: {extensionWithDefaultSound}, size {fileContents.Length}");
        source = fileContents;
        return true;
    }
}
