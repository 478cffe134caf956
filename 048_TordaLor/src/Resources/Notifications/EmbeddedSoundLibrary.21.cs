/*
 * Exposes sound files embedded as manifest resources in the executing assembly and loads their
 * bytes on demand. The constructor turns each manifest name with a supported extension into a
 * short source name and publishes the list. TryToLoadSourceByName serves bytes from a
 * case-insensitive cache, and on a miss calls TryFindResourceByName under a lock. That method
 * matches candidate names built from the source name against the manifest and reads the resource.
 * Only successful loads are cached.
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

namespace TordaLor.Resources.Notifications
{
    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, TordaLor.Audio.Services.IEmbeddedSoundLibrarySource
    {
        private static readonly TordaLor.Logging.IFluentLog Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(EmbeddedSoundLibrary));
        /// <summary>
        /// Read once per type, so every instance matches against the same manifest snapshot.
        /// </summary>
        private static readonly string[] ResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
        /// <summary>
        /// Keys ignore case, so "Alert" and "alert" share one cached entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> resourceCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly ReadOnlyObservableCollection<string> sourceNames;

        public EmbeddedSoundLibrary()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(29039) + ResourceNames.DumpToString());
            }
            var rootNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            var extensions = GetSupportedFileExtensions();

            // Each name loses the root namespace plus a StringTable separator, then its extension;
            // only names whose extension is in the supported list are kept, compared without
            // regard to case.
            var names = ResourceNames
                .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(rootNamespace + StringTable.GetString(29650), string.Empty))})
                .Where(resource => extensions.Any(x => string.Equals(x, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            // The inner collection is not kept anywhere, so the published list cannot change after
            // construction.
            sourceNames = new(new ObservableCollection<string>(names));
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(28929) + rootNamespace + StringTable.GetString(29492) + names.DumpToString());
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceBytes)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(29576)+sourceName+StringTable.GetString(29625)+resourceCache.Count+StringTable.GetString(29734));
            }
            
            // The cache is checked before taking the lock, so hits never wait on a load in
            // progress.
            if (resourceCache.TryGetValue(sourceName, out resourceBytes))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(StringTable.GetString(27638)+sourceName);
                }
                return true;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(25297)+sourceName+StringTable.GetString(25320));
            }
            // The cache is not checked again inside the lock, so each thread that missed loads the
            // resource again, and the last write is the one stored.
            lock (resourceCache)
            {
                // A failed or null load is not cached, so a later call for the same name searches
                // the manifest again.
                if (!TryFindResourceByName(sourceName, out var loadedBytes) || loadedBytes == null)
                {
                    Log.Warn(StringTable.GetString(25332)+sourceName);
                    resourceBytes = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(StringTable.GetString(25256)+sourceName);
                }
                resourceCache[sourceName] = loadedBytes;
                resourceBytes = loadedBytes;
                return true;
            }
        }

        private bool TryFindResourceByName(string sourceName, out byte[] resourceBytes)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var baseNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            // Each file name from GetSupportedFileNames becomes a full resource name: the base
            // namespace, a StringTable separator, then the file name.
            string[] candidates = GetSupportedFileNames(sourceName)
                .Select(x => $"{
                    baseNamespace
                }{
                    StringTable.GetString(29821)
                }{
                    x
                }")
                .ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(25690) + candidates.DumpToString() + StringTable.GetString(25803));
            }
            string resourceName = default;
            // The break leaves only the inner loop and the outer loop goes on, so if several
            // manifest names match, the last one in manifest order wins.
            foreach (var existingName in ResourceNames)
            {
                string candidate;
                for (int k = 0; k < candidates.Length; k++)
                {
                    candidate = candidates[k];
                    if (!string.Equals(candidate, existingName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // A match made only by ignoring case is logged, showing that the manifest
                    // spelling differs from the candidate.
                    if (existingName != candidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(StringTable.GetString(25833) + existingName + StringTable.GetString(25740) + candidate + StringTable.GetString(25972));
                        }
                    }

                    resourceName = existingName;
                    break;
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(StringTable.GetString(23536) + sourceName + StringTable.GetString(23569));
                }
                resourceBytes = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(23751) + resourceName + StringTable.GetString(25803));
            }
            // A null stream means the name matched but no readable resource came back; the full
            // manifest list is logged to help find the right name.
            var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                var manifestNames = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(StringTable.GetString(23764) + resourceName + StringTable.GetString(23685) + manifestNames.DumpToString());
                }
                resourceBytes = null;
                return false;
            }

            // The stream is disposed when the method returns, on the success path as well.
            using var resourceStream = stream;
            // The buffer is sized from the stream's Length, so a 2048-byte resource gives a
            // 2048-byte array that the single Read call fills.
            var buffer = new byte[resourceStream.Length];
            resourceStream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.GetString(24136) + resourceName + StringTable.GetString(24166) + buffer.Length + StringTable.GetString(24161));
            }
            resourceBytes = buffer;
            return true;
        }
    }
}
