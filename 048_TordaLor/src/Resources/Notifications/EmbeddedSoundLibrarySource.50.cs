/*
 * Serves sound data embedded as manifest resources of the executing assembly. The constructor
 * scans the assembly's resource names once, keeps those with a supported extension and exposes
 * their short names as the source list. TryToLoadSourceByName first checks a case-insensitive byte
 * cache, then under a lock resolves the name through TryLoadEmbeddedResource, reads the resource
 * stream and stores the bytes. Only successful loads are cached, so a missing name is searched for
 * again on every call.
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
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Read once per type, so the constructor and every lookup match against the same snapshot of
    /// names.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sources;

    /// <summary>
    /// Keys compare ignoring case, so "Ding" and "ding" share one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        Log.Debug(StringTable.GetString(39173) + ResourceNames.DumpToString());
        var rootNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = GetSupportedExtensions();
        // Removes the root namespace plus a StringTable separator, then drops the final extension.
        // The filter tests the extension of the mapping's InternalResourceName against
        // GetSupportedExtensions, ignoring case. For example, if removal leaves "ding.wav" and
        // ".wav" is supported, the source name is "ding". A resource with any other extension is
        // left out.
        var names = (from resourceName in ResourceNames
            select new ResourceNameMapping<string, string>(resourceName, Path.GetFileNameWithoutExtension(resourceName.Replace(rootNamespace + StringTable.GetString(39304), string.Empty)))
            into mapping
            where extensions.Any(extension => string.Equals(extension, Path.GetExtension(mapping.InternalResourceName), StringComparison.OrdinalIgnoreCase))
            select mapping.SourceName).ToArray();
        sources = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
        Log.Debug(StringTable.GetString(40712) + rootNamespace + StringTable.GetString(40768) + names.DumpToString());
    }

    public override ReadOnlyObservableCollection<string> SourceName => sources;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] resource)
    {
        Log.Debug($"{StringTable.GetString(40833)}{sourceName}{StringTable.GetString(35893)}{cache.Count}{StringTable.GetString(35854)}");
        // Lock-free fast path: only cache misses take the lock below.
        if (cache.TryGetValue(sourceName, out resource))
        {
            Log.Debug(StringTable.GetString(35852) + sourceName);
            return true;
        }

        Log.Debug(StringTable.GetString(35953) + sourceName + StringTable.GetString(36087));
        var syncRoot = cache;
        lock (syncRoot)
        {
            // A null byte array counts as failure. Failures are not stored, so later calls retry
            // the load.
            if (!TryLoadEmbeddedResource(sourceName, out var loaded) || loaded == null)
            {
                Log.Warn(StringTable.GetString(36075) + sourceName);
                resource = null;
                return false;
            }

            Log.Debug(StringTable.GetString(36041) + sourceName);
            // The indexer overwrites. A caller that missed the cache while another thread was
            // still loading stores its own copy.
            cache[sourceName] = loaded;
            resource = loaded;
            return true;
        }
    }

    private bool TryLoadEmbeddedResource(string sourceName, out byte[] resource)
    {
        var executingAssembly = Assembly.GetExecutingAssembly();
        // Builds one candidate per file name from GetFileNamesWithExtensions, each prefixed with
        // this type's runtime namespace and a StringTable separator.
        var candidates = (from fileName in GetFileNamesWithExtensions(sourceName)
            select GetType().Namespace + StringTable.GetString(39310) + fileName).ToArray();
        Log.Debug(StringTable.GetString(45190) + candidates.DumpToString() + StringTable.GetString(45259));
        string resourceName = null;
        var existingNames = ResourceNames;
        foreach (var existingName in existingNames)
        {
            var candidateNames = candidates;
            foreach (var candidate in candidateNames)
            {
                // Matching ignores case, and resourceName takes the manifest's spelling rather
                // than the candidate's. The break leaves only the inner loop, so scanning goes on
                // and the last matching manifest name wins.
                if (string.Equals(candidate, existingName, StringComparison.OrdinalIgnoreCase))
                {
                    if (existingName != candidate)
                    {
                        Log.Debug($"{StringTable.GetString(45260)}{existingName}{StringTable.GetString(45866)}{candidate}{StringTable.GetString(45861)}");
                    }

                    resourceName = existingName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug(StringTable.GetString(45920) + sourceName + StringTable.GetString(45606));
            resource = null;
            return false;
        }

        Log.Debug(StringTable.GetString(45740) + resourceName + StringTable.GetString(45259));
        using var stream = executingAssembly.GetManifestResourceStream(resourceName);
        // A null stream means the matched name yielded no resource. The assembly's current
        // manifest list is logged for comparison.
        if (stream == null)
        {
            string[] manifestResourceNames = executingAssembly.GetManifestResourceNames();
            Log.Debug(StringTable.GetString(45715) + resourceName + StringTable.GetString(45816) + manifestResourceNames.DumpToString());
            resource = null;
            return false;
        }

        // Sizes the buffer from the stream length and returns it as the resource bytes.
        var buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        Log.Debug($"{StringTable.GetString(45795)}{resourceName}{StringTable.GetString(45769)}{buffer.Length}{StringTable.GetString(45762)}");
        resource = buffer;
        return true;
    }
}
