/*
 * Serves notification sounds that are compiled into the executing assembly as manifest resources.
 * The constructor scans the resource names once, keeps those whose extension matches a supported
 * format and exposes their short names. TryToLoadSourceByName returns bytes from a
 * case-insensitive cache. On a miss it asks TryLoadFromAssemblyStream to resolve the name against
 * the resource list and read the stream. Loaded buffers are kept for later calls, but failed
 * lookups are not cached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications
{
    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();

        /// <summary>
        /// Read once per type, so the constructor's listing and every assembly lookup match against
        /// this array instead of querying the assembly again.
        /// </summary>
        private static readonly string[] KnownResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> knownSourceNames;
        /// <summary>
        /// Cache of loaded sound bytes keyed by the requested name, ignoring case, so "ping" and
        /// "Ping" share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> knownSources = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrary()
        {
            Log.Debug($"Known assembly resources:\n\t{KnownResourceNames.DumpToString()}");
            var notificationResources = typeof(EmbeddedSoundLibrary).Namespace;
            var knownNames = InternalSupportedFormats.ToHashSet();
            // The namespace plus a dot is removed wherever it occurs, then the extension is
            // dropped. For example, "TordaLor.Resources.Notifications.Ping.wav" becomes "Ping",
            // and it is listed only if ".wav" equals one of the supported formats, ignoring case.
            var knownAssemblySounds = KnownResourceNames
                .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(notificationResources + ".", string.Empty))})
                .Where(x => knownNames.Any(knownName => string.Equals(knownName, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            knownSourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(knownAssemblySounds));
            Log.Debug($"Known notification sound resources, resource path: {notificationResources}:\n\t{knownAssemblySounds.DumpToString()}");
        }
        
        public override ReadOnlyObservableCollection<string> SourceName => knownSourceNames;

        public override bool TryToLoadSourceByName(string name, [CanBeNull] out byte[] buffer)
        {
            Log.Debug($"Trying to load {name} local sound source. Current cache size: {knownSources.Count}");
            // This check takes no lock. The lock below guards only loading and does not check the
            // key again, so concurrent misses may each read the resource, and the later write
            // replaces the earlier one.
            if (knownSources.TryGetValue(name, out buffer))
            {
                Log.Debug($"Found cached sound by name {name}");
                return true;
            }
            lock (knownSources)
            {
                Log.Debug($"Sound {name} is not preloaded, trying to retrieve it from assembly");
                // A null buffer is treated like a failed load, and nothing is cached, so a later
                // call for the same name searches the assembly again.
                if (!TryLoadFromAssemblyStream(name, out var loadedBuffer) || loadedBuffer is null)
                {
                    Log.Warn($"Skipping unknown notfication sound source {name}");
                    buffer = null;
                    return false;
                }
                Log.Debug($"Successfully loaded {name} data from assembly");
                knownSources[name] = loadedBuffer;
                buffer = loadedBuffer;
            }
            return true;
        }

        private bool TryLoadFromAssemblyStream(string name, out byte[] buffer)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            var notificationResources = typeof(EmbeddedSoundLibrary).Namespace;

            // Each candidate file name from GetPossibleFileNames is prefixed with this class's
            // namespace to form a full manifest resource name.
            var knownResourceNames = GetPossibleFileNames(name).Select(x => notificationResources + "." + x).ToArray();
            Log.Debug($"Trying to load embedded sound, possible resource names:\n\t{knownResourceNames.DumpToString()}");
            
            string knownResourceName = default;

            // The comparison ignores case. The break ends only the inner loop, so the scan goes
            // on, and a later resource that matches any candidate replaces an earlier one.
            foreach (var knownResource in KnownResourceNames)
            {
                foreach (var possibleName in knownResourceNames)
                {
                    if (!string.Equals(possibleName, knownResource, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // This is reached only when the names differ by case alone. The resource's own
                    // spelling is kept because the stream is requested by that exact name.
                    if (knownResource != possibleName)
                    {
                        Log.Debug($"Names are NOT equal:\n\tresource={knownResource}\n\tname={possibleName}");
                    }
                    knownResourceName = knownResource;
                    break;
                }
            }
            
            if (string.IsNullOrEmpty(knownResourceName))
            {
                Log.Debug($"No known names for resource {name}");
                buffer = null;
                return false;
            }

            Log.Debug($"Trying to read embedded sound using path: {knownResourceName}");
            using (var stream = executingAssembly.GetManifestResourceStream(knownResourceName))
            {
                if (stream is null)
                {
                    var resourceNames = executingAssembly.GetManifestResourceNames();
                    Log.Debug($"Failed to load embedded resource {knownResourceName} by exact name, total compiled resources: {resourceNames.DumpToString()}");
                    buffer = null;
                    return false;
                }
                // The buffer is sized from the stream's Length, and a single Read call fills it.
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                Log.Debug($"Loaded {knownResourceName}, total bytes: {buffer.Length}");
                return true;
            }
        }
    }
}
