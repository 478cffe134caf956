/*
 * Lists and loads notification sounds stored as manifest resources of the executing assembly. The
 * constructor builds the visible source names from resource names captured once when the type
 * initializes, and keeps only resources with extensions the base class accepts.
 * TryToLoadSourceByName returns byte arrays from a case-insensitive cache. On a miss it calls
 * TryLoadSourceByName under a lock, which matches the requested name against the same resource
 * list and reads the whole stream. Only successful loads are stored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications
{
    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();

        /// <summary>
        /// Read once when the type initializes, so both the listing and the lookup search this
        /// snapshot rather than asking the assembly again.
        /// </summary>
        private static readonly string[] Resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceName;
        /// <summary>
        /// Keys ignore case, so 'Ping' and 'ping' share one entry. Nothing is ever removed, so it
        /// holds every sound loaded so far.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrary()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"List of resources:\n{Resources.DumpToString()}");
            }
            
            var root = typeof(EmbeddedSoundLibrary).Namespace;
            var extensions = GetDefaultSourceNames();

            // The namespace prefix is removed and then the extension, so
            // "TordaLor.Resources.Notifications.ping.wav" lists as "ping". Only resources whose
            // extension, with its leading dot, equals an entry from GetDefaultSourceNames are
            // listed.
            var sourceNames = Resources
                .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{root}.", string.Empty)) })
                .Where(x => extensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            // The collection is filled once here and never changed afterwards, so SourceName stays
            // fixed for the life of the instance.
            sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{root}] SourceName's:\n{sourceNames.DumpToString()}");
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string name, out byte[] data)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrary)}] try to find sound '{name}' in cache, cache size = {cache.Count}");
            }

            // This lookup runs without the lock, which ConcurrentDictionary allows while another
            // thread writes.
            if (cache.TryGetValue(name, out data))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{nameof(EmbeddedSoundLibrary)}] cache hit for sound {name}");
                }
                
                return true;
            }
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrary)}] cache {name} not found, load from resources");
            }
            // The lock serializes resource loads. The cache is not checked again inside it, so two
            // threads that both miss will both load, and the later write replaces the earlier
            // entry.
            lock (cache)
            {
                if (!TryLoadSourceByName(name, out data) || data == null)
                {
                    Log.Warn($"[{nameof(EmbeddedSoundLibrary)}] cache {name} was added by another thread");
                    // Failures are not cached, so a name that is not found is searched for again
                    // on every call.
                    data = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{nameof(EmbeddedSoundLibrary)}] adding cache entry for {name}");
                }
                
                cache[name] = data;
            }

            return true;
        }
        
        private bool TryLoadSourceByName(string name, out byte[] data)
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Each candidate file name is prefixed with the namespace, so an entry 'ping.wav'
            // becomes 'TordaLor.Resources.Notifications.ping.wav', the same form the resource
            // names are matched in.
            var extensionMatch = GetSourceNamesWithExtension(name).Select(x => $"{typeof(EmbeddedSoundLibrary).Namespace}.{x}").ToArray();
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Trying to find embedded resource by possible names: {extensionMatch.DumpToString()}");
            }

            string candidate = null;
            // The inner break leaves only the candidate loop and the outer loop keeps scanning, so
            // when several resources match, the one latest in the resource list wins.
            foreach (var resourceName in Resources)
            {
                int i;
                string match;
                for (i = 0; i < extensionMatch.Length; i++)
                {
                    match = extensionMatch[i];
                    if (!string.Equals(resourceName, match, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Reached only for a match whose letter case differs, since the equality test
                    // above ignores case.
                    if (resourceName != match && Log.IsDebugEnabled)
                    {
                        Log.Debug($"Candidate {resourceName} is a perfect candidate, compared with {match}");
                    }
                    candidate = resourceName;
                    break;
                }
            }

            if (string.IsNullOrEmpty(candidate))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Could not find sound library source by name '{name}'");
                }
                data = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Candidate resource: {candidate}, extracting from embedded resources..");
            }

            // The stored resource name is used here, not the requested spelling, so the stream
            // lookup gets the exact casing.
            var stream = assembly.GetManifestResourceStream(candidate);
            if (stream == null)
            {
                var emRes = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Could not find {candidate} in embedded resources: {emRes.DumpToString()}");
                }
                data = null;
                return false;
            }

            using var path = stream;
            
            // The buffer is sized from the stream length. A zero-length resource therefore yields
            // an empty, non-null array, which still counts as a successful load and gets cached.
            var resBuffer = new byte[path.Length];
            path.Read(resBuffer, 0, resBuffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded sound {candidate}, size: {resBuffer.Length}");
            }

            data = resBuffer;
            return true;
        }
    }
}
