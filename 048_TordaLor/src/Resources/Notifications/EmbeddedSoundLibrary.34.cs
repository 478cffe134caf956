/*
 * Serves sound files embedded as manifest resources in the executing assembly as a named sound
 * source, and caches the bytes of each file it loads. The constructor builds the list of names
 * from resources whose extension is supported. TryToLoadSourceByName checks the cache first; on a
 * miss it takes a lock and calls TryFindInternalResource, which matches candidate names against
 * the resource list and reads the stream into a byte array. Names are compared ignoring case
 * throughout.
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

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once and shared by every instance; both building the name list and looking up a
    /// resource use this array.
    /// </summary>
    private static readonly string[] InternalResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceNameValue;
    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedSources = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        Log.Debug($"Available internal resource names: {InternalResourceNames.DumpToString()}");

        var baseNameSpace = GetType().Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // The namespace prefix and the extension are stripped. For example,
        // "TordaLor.Resources.Notifications.Sounds.Ping.mp3" becomes "Sounds.Ping", and it is kept
        // only if ".mp3" is among the supported extensions.
        var sourceNames = InternalResourceNames
                          .Select(x => new { Original = x, Cleaned = Path.GetFileNameWithoutExtension(x.Replace($"{baseNameSpace}.", string.Empty)) })
                          .Where(x => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(x.Original), StringComparison.OrdinalIgnoreCase)))
                          .Select(x => x.Cleaned)
                          .ToArray();

        sourceNameValue = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        Log.Debug($"Prepared list of available names (baseNamespace: {baseNameSpace}): {sourceNames.DumpToString()}");
    }
    
    public override ReadOnlyObservableCollection<string> SourceName => sourceNameValue;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] source)
    {
        Log.Debug($"Received new request for source: {sourceName}, already cached resources: {cachedSources.Count}");
        // Cache hits return without taking the lock, because ConcurrentDictionary reads need no
        // outside locking.
        if (cachedSources.TryGetValue(sourceName, out source))
        {
            Log.Debug($"TryToLoadSourceByName: {sourceName} - resource already cached");
            return true;
        }

        Log.Debug($"TryToLoadSourceByName: {sourceName} - resource is not yet cached, going to fetch from assemblies");
        // Lookup and insertion run for one caller at a time. The cache is not checked again inside
        // the lock.
        lock (cachedSources)
        {
            // A failure is not cached, so a later call for the same name searches the resources
            // again.
            if (!TryFindInternalResource(sourceName, out var cachedSource) || cachedSource == null)
            {
                Log.Warn($"TryToLoadSourceByName: {sourceName} - failed to load internal resource");
                source = null;
                return false;
            }
            
            Log.Debug($"TryToLoadSourceByName: {sourceName} - resource is successfully loaded, adding it to cache");
            cachedSources[sourceName] = cachedSource;
            source = cachedSource;
            return true;
        }
    }

    private bool TryFindInternalResource(string sourceName, out byte[] source)
    {
        var appNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        
        var executingAssembly = Assembly.GetExecutingAssembly();
        // Each candidate from GetFileNameCandidates gets this namespace as a prefix, which gives a
        // full manifest resource name.
        var possibleResourceNames = GetFileNameCandidates(sourceName).Select(x => $"{appNamespace}.{x}").ToArray();

        Log.Debug($"Successfully prepared list of possible names for resource {sourceName}: {possibleResourceNames.DumpToString()}");
        
        string resourceName = null;
        // Every resource is compared with every candidate. The break leaves only the inner loop,
        // so scanning goes on and a later matching resource replaces an earlier one.
        foreach (var x in InternalResourceNames)
        {
            foreach (var possibleResourceName in possibleResourceNames)
            {
                if (string.Equals(possibleResourceName, x, StringComparison.OrdinalIgnoreCase))
                {
                    // Logs only when the match differs from the candidate in letter case.
                    if (x != possibleResourceName)
                    {
                        Log.Debug($"Requested resource {x} - name matched, id: {possibleResourceName}");
                    }
                    resourceName = x;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug($"Resource {sourceName} was not found among possible resource names");
            source = null;
            return false;
        }
        
        Log.Debug($"Loading resource: '{resourceName}'");
        var resourceStream = executingAssembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var allResourceNames = executingAssembly.GetManifestResourceNames();
            Log.Debug($"Failed to find resource {resourceName} among assemblies, available resources: {allResourceNames.DumpToString()}");
            source = null;
            return false;
        }

        using var mp3Stream = resourceStream; 
        // The buffer is sized to the whole stream length. The using declaration disposes the
        // stream when the method ends.
        var cachedResourceStream = new byte[mp3Stream.Length];
        mp3Stream.Read(cachedResourceStream, 0, cachedResourceStream.Length);
        
        Log.Debug($"Successfully loaded resource: {resourceName} (length: {cachedResourceStream.Length})");
        
        source = cachedResourceStream;
        return true;
    }
}
