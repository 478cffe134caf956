/*
 * Lists and loads sounds embedded as manifest resources in the executing assembly. The constructor
 * turns the resource names, read once into a static array, into a fixed list of short names.
 * TryToLoadSourceByName takes such a name and checks a byte cache. On a miss it asks
 * TryToGetInternalResourceName to match the name's alternate forms against the stored resource
 * names and read the matching stream into memory. Loaded bytes stay cached for the life of the
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    /// <summary>
    /// Built once in the constructor and never changed afterwards; it backs the SourceName
    /// property.
    /// </summary>
    private readonly ReadOnlyObservableCollection<string> sourceName;

    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one entry. Entries are added on successful
    /// loads and never removed.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> SoundCache = new(StringComparer.OrdinalIgnoreCase);
    
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Read once when the type is first used. Both the constructor and the lookup scan this array
    /// instead of querying the assembly again.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    
    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource names: {ResourceNames.DumpToString()}");
        }
        
        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetDefaultNames();

        // The namespace prefix and the extension are stripped from each listed name, e.g.
        // "TordaLor.Resources.Notifications.ding.wav" is listed as "ding". Only resources whose
        // extension matches an entry of GetDefaultNames() are listed.
        var props = ResourceNames
            .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(namespaceName + ".", string.Empty)) })
            .Where(x => supportedExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(props));
        
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{namespaceName}] Source mame: {props.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] bytes)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to load source [name: {sourceName}], in cache: {SoundCache.Count}");
        }

        // The cache is checked without taking the lock; only a miss reaches the locked section
        // below.
        if (SoundCache.TryGetValue(sourceName, out bytes))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Sound found in cache: {sourceName}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound {sourceName} is not in cache, searching it's resource name");
        }

        // Misses are handled one at a time, so resource streams are opened and read by only one
        // thread at once per instance.
        lock (SoundCache)
        {
            if (TryToGetInternalResourceName(sourceName, out var resourceName) && resourceName != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Resource found {sourceName}");
                }

                // The bytes are stored under the requested name, so a later call with the same
                // name in any casing returns from the cache check above.
                SoundCache[sourceName] = resourceName;

                bytes = resourceName;
                return true;
            }
            
            // Failures are not cached, so every later request for a missing name repeats the full
            // search.
            Log.Warn($"Failed to find embedded resource [name: {sourceName}]");
            bytes = null;
            return false;
        }
    }
    
    /// <summary>
    /// Despite its name, this method returns the resource's bytes, not its name.
    /// </summary>
    private bool TryToGetInternalResourceName(string sourceName, out byte[] bytes)
    {
        var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each alternate name gets the namespace prefix, e.g. "ding.wav" becomes
        // "TordaLor.Resources.Notifications.ding.wav".
        var resourceCandidates = GetAlternateNames(sourceName).Select(x => $"{namespaceName}.{x}").ToArray();
        var curAssembly = Assembly.GetExecutingAssembly();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Source extensions: {resourceCandidates.DumpToString()}");
        }

        string resourceName = null;
        // The break below leaves only the inner loop, so the scan goes on through all stored
        // names. If several stored names match, the last one in ResourceNames wins.
        foreach (var storedResourceName in ResourceNames)
        {
            foreach (var candidate in resourceCandidates)
            {
                if (!string.Equals(candidate, storedResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Reached when the names match ignoring case but differ in exact spelling.
                if (storedResourceName != candidate && Log.IsDebugEnabled)
                {
                    Log.Debug($"Resource name differs in case [stored: {storedResourceName}, requested: {candidate}]");
                }
                
                resourceName = storedResourceName;
                break;
            }
        }
        
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource name for source [{sourceName}] is not found");
            }
            
            bytes = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource name: {resourceName}, trying to open resource stream");
        }

        // The stored spelling is used rather than the candidate because GetManifestResourceStream
        // matches names case-sensitively.
        using var resourceStream = curAssembly.GetManifestResourceStream(resourceName);
        {
            if (resourceStream is null)
            {
                // These names are fetched only to be written to the debug log.
                var streams = curAssembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Missing resource stream {resourceName}, available streams: {streams.DumpToString()}");
                }
                
                bytes = null;
                return false;
            }

            // The buffer is sized from the stream's Length and filled by a single Read call.
            var curBytes = new byte[resourceStream.Length];
            resourceStream.Read(curBytes, 0, curBytes.Length);
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded resource stream [name: {resourceName}, size: {curBytes.Length}]");
            }

            bytes = curBytes;
            return true; 
        }
    }
}
