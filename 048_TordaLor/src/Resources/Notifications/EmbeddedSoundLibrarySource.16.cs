/*
 * Lists the sounds embedded in the executing assembly and loads their bytes into memory on demand.
 * The constructor scans the manifest resource names once and keeps those whose extension matches
 * an entry from DefaultSourceNames, exposing their short names as a read-only observable
 * collection. TryToLoadSourceByName checks a byte cache first. On a miss it locks and asks
 * TryLoadSourceFromManifest to find the matching resource and read it into an array, then caches
 * the result. Later requests for the same name, ignoring case, are served from the cache.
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

/// <summary>
///   The Embedded sounds don't work trough Uri's so we need this class
///   to get all sounds from internal assembly, sucking them to memory and providing for NAudio
/// </summary>
internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once, when the type is initialised, and shared by the constructor and every manifest
    /// lookup.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Ping" and "ping" share one cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        Log.Debug(() => $"Embedded resources: {ResourceNames.DumpToString()}");
            
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = DefaultSourceNames();
        // Strips the namespace prefix, then the extension:
        // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only names whose extension,
        // leading dot included as Path.GetExtension returns it, matches a default entry ignoring
        // case are kept.
        var data = ResourceNames
                  .Select(x => new
                   {
                       Path = x,
                       NameWithoutExtension = Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + ".", string.Empty)),
                   })
                  .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.Path), StringComparison.OrdinalIgnoreCase)))
                  .Select(x => x.NameWithoutExtension)
                  .ToArray();
        // The collection wraps a fresh list that nothing else holds, so its contents stay fixed
        // after construction.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(data));

        Log.Debug(() => $"{resourceNamespace}: {data.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string sound, out byte[] source)
    {
        Log.Debug(() =>$"Loading source {sound}, cached items: {cache.Count}");
            
        // This lookup takes no lock; a hit returns the cached array itself rather than a copy.
        if (cache.TryGetValue(sound, out source))
        {
            Log.Debug(() => $"Source found in cache: {sound}");

            return true;
        }
            
        Log.Debug(() => $"Source {sound} is not listed in cache, searching resource file..");

        // The lock makes one manifest load run at a time; the cache is not checked again inside
        // it.
        lock (cache)
        {
            if (!TryLoadSourceFromManifest(sound, out source) || source == null)
            {
                Log.Warn($"No resource found in manifest for resource file {sound}");
                return false;
            }
                
            Log.Debug(() => $"Resource found in manifest for source {sound}, caching it..");
            // The indexer adds or replaces, so two callers that both missed the cache simply store
            // the same name twice.
            cache[sound] = source;

            return true;
        }
    }
        
    private bool TryLoadSourceFromManifest(string sound, out byte[] source)
    {
        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate name from GetSourceNamesWithExtension is prefixed with this namespace, so
        // "ping.wav" becomes "TordaLor.Resources.Notifications.ping.wav", the form the manifest
        // uses.
        var supportedExtensions = GetSourceNamesWithExtension(sound).Select(x => $"{namespaceName}.{x}").ToArray();
            
        Log.Debug(() =>$"Loading resource from manifest. This might take a while.. {supportedExtensions.DumpToString()}");

        string resourceName = default;
        foreach (var item in ResourceNames)
        {
            foreach (var ext in supportedExtensions)
            {
                // Matching ignores case, so a request for "PING.wav" still finds a resource stored
                // as "ping.wav".
                if (!string.Equals(ext, item, StringComparison.OrdinalIgnoreCase)) continue;
                if (item != ext)
                {
                    Log.Debug(() => $"Actual resource: {item}, expected: {ext}");
                }
                
                resourceName = item;
                // The break leaves only the inner loop, so the outer scan goes on and a later
                // matching resource name replaces an earlier one.
                break;
            }
        }            

        // Reached when no manifest name matched any candidate; the out value is set to null before
        // returning false.
        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug(() => $"Got empty resource from manifest, sound: {sound}");
            source = null;
            return false;
        }
        
        Log.Debug(() => $"Loading resource manifest with supported extensions: {resourceName}");
        
        // The using declaration disposes the stream when the method returns, on every path after
        // this line.
        using var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var names = assembly.GetManifestResourceNames();
            Log.Debug(() => $"Requested {resourceName}, resources: {names.DumpToString()}");
            source = null;
            return false;
        }
            
        var audio = resourceStream;
        // The buffer is sized from the stream's Length, so the whole resource is meant to be held
        // in memory at once.
        var buffer = new byte[audio.Length];
        audio.Read(buffer, 0, buffer.Length);

        Log.Debug(() =>$"Loaded resource {resourceName}, data: {buffer.Length}b");
        source = buffer;
        return true;
    }
}
