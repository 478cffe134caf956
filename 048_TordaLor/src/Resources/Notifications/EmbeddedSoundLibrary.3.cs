/*
 * Lists the audio files embedded in this assembly as a named sound library and loads their bytes
 * on request. The constructor keeps the manifest resources that have a supported compressed or
 * plain audio extension and publishes their short names. TryToLoadSourceByName turns a short name
 * back into a resource and reads its bytes. It stores them in a case-insensitive cache, so later
 * calls for the same name skip the assembly. The resource-name array is read once per process and
 * is used both to build the list and to look up names.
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
    internal sealed class EmbeddedSoundLibrary : AbstractSoundLibrarySource, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
        /// <summary>
        /// Filled once when the type initializes; both the published name list and every lookup
        /// search this same array.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        
        /// <summary>
        /// Keys ignore case, so "Ping" and "ping" share one cached buffer.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
        private readonly ReadOnlyObservableCollection<string> sourceName;

        public EmbeddedSoundLibrary()
        {
            Log.Debug($"List of embedded resources: {ResourceNames.DumpToString()}");

            // Merges the compressed and plain extension sets into one set; an extension present in
            // both appears once.
            var extensions = new ISet<string>[] {AudioPlayerRequest.SupportedCompressedFileExtensions, AudioPlayerRequest.SupportedFileExtensions}.SelectMany(x => x).ToHashSet();
            var ns = typeof(EmbeddedSoundLibrary).Namespace;

            // If ".wav" is a supported extension, "TordaLor.Resources.Notifications.ping.wav" is
            // listed as "ping". The extension sets must include the leading dot, because
            // Path.GetExtension returns it.
            var content = ResourceNames
                .Select(x => new
                {
                    InternalResourceName = x, ExternalResourceName = System.IO.Path.GetFileNameWithoutExtension(x.Replace($"{ns}.", string.Empty))
                })
                .Where(x => extensions.Any(y => string.Equals(y, System.IO.Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.ExternalResourceName)
                .ToArray();

            // The inner collection is not kept anywhere, so this list never changes and raises no
            // change notifications.
            sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(content));
            
            Log.Debug($"Final content of {ns}: {content.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] content)
        {
            Log.Debug($"Loading embedded resource {sourceName}, cached: {cache.Count}");
            // Checked without the lock; a hit hands back the stored array itself, so every caller
            // of a name shares one buffer.
            if (cache.TryGetValue(sourceName, out content))
            {
                Log.Debug($"Using cached source: {sourceName}");
                return true;
            }

            Log.Debug($"Resource cache miss: {sourceName}");
            // Cache misses load one at a time under this lock, while the lookup above still reads
            // the dictionary without it.
            lock (cache)
            {
                // Failures are not cached, so each later request for a missing name searches the
                // assembly again.
                if (!TryToLoadSoundFromAssembly(sourceName, out var loaded) || loaded == null)
                {
                    Log.Warn($"Failed to load embedded resource: {sourceName}");
                    content = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loading from resources by : {sourceName}");
                }
                cache[sourceName] = loaded;
                content = loaded;
                return true;
            }
        }

        private bool TryToLoadSoundFromAssembly(string sourceName, out byte[] content)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var ns = typeof(EmbeddedSoundLibrary).Namespace;
            // Builds one candidate per extension, compressed ones first; "ping" with ".wav"
            // becomes the namespace plus ".ping.wav".
            var fullResourcePath = AudioPlayerRequest.SupportedCompressedFileExtensions
                .Concat(AudioPlayerRequest.SupportedFileExtensions)
                .Select(x => $"{ns}.{sourceName}{x}")
                .ToArray();
            
            Log.Debug($"Looking resource={fullResourcePath.DumpToString()}");
            string find = null;

            // Matching ignores case, and the break leaves only the inner loop, so the outer loop
            // keeps scanning and the last matching resource name is the one loaded.
            foreach (var currentResource in 
                     ResourceNames)
            {
                foreach (var resourcePath in fullResourcePath)
                {
                    if (string.Equals(currentResource, resourcePath, StringComparison.OrdinalIgnoreCase))
                    {
                        if (currentResource != resourcePath)
                        {
                            Log.Debug($"Resource found by IGNORECASE comparison: {currentResource}, looking for {resourcePath}");
                        }

                        find = currentResource;
                        break;
                    }
                }
            }
                
            // find stays null when no resource matched any candidate.
            if (string.IsNullOrEmpty(find))
            {
                Log.Debug($"Sound resource by key = '{sourceName}' is not found among embedded resources");
                content = default;
                return false;
            }
                
            Log.Debug($"Loading sound from resource: {find}");
            // Returns null when no resource has this name, which is handled just below.
            var stream = assembly.GetManifestResourceStream(find);
            if (stream == null)
            {
                var allEmbeddedResources = assembly.GetManifestResourceNames();
                Log.Debug($"Requested stream by key = '{find}' but stream is not found, embedded resources: {allEmbeddedResources.DumpToString()}");
                content = default;
                return false;
            }

            using (stream)
            {
                // The buffer is sized from the stream's Length, and one Read call is issued into
                // it.
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                Log.Debug($"Loaded sound from embedded resource {find}, size: {buffer.Length} bytes");
                content = buffer;
                return true;
            }
        }
    }
}
