/*
 * Lists and loads notification sounds embedded as manifest resources in the executing assembly.
 * The constructor scans the resource names once, keeps those whose extension is supported and
 * exposes their bare file names as the source list. TryToLoadSourceByName serves bytes from a
 * case-insensitive cache. On a miss it calls TryToLoadResourceByName under a lock, which matches
 * the name's candidate forms against the resource names and reads the matching stream into memory.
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

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedResourceSoundLibrary : TordaLor.Audio.Services.SoundLibrarySourceBase, TordaLor.Audio.Services.IEmbeddedSoundLibrarySource, TordaLor.Audio.Services.ISoundLibrarySource
{
    private static readonly TordaLor.Logging.IFluentLog Log = typeof(EmbeddedResourceSoundLibrary).PrepareLogger(null);
    /// <summary>
    /// Filled once in the constructor and never changed afterwards, so the list reflects only
    /// resources present at startup.
    /// </summary>
    private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys ignore case, so "Beep" and "beep" share one cached byte array.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> resourcesCache = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>(System.StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Read once per process and shared by every instance; both the source listing and the lookup
    /// loop use this snapshot.
    /// </summary>
    private static readonly string[] EmbeddedResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedResourceSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(LocalizedStrings.GetString(39065) + EmbeddedResourceNames.DumpToString());
        }

        var resourceNamespace = typeof(EmbeddedResourceSoundLibrary).Namespace;
        var supportedExtensions = PrepareSupportedExtensions();

        // Each resource name has the namespace plus a separator string removed, then its directory
        // part and extension stripped. A remainder of "beep.wav" is listed as "beep" if ".wav" is
        // among the supported extensions.
        var sourceNames = EmbeddedResourceNames
            .Select(x => new ResourceMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + LocalizedStrings.GetString(39133), string.Empty))))
            .Where(x => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // Wrapped read-only so callers can observe the list but cannot add or remove sources.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));

        if (Log.IsDebugEnabled)
        {
            Log.Debug(LocalizedStrings.GetString(39162) + resourceNamespace + LocalizedStrings.GetString(38975) + sourceNames.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{LocalizedStrings.GetString(39834)}{name}{LocalizedStrings.GetString(33229)}{resourcesCache.Count}{LocalizedStrings.GetString(33271)}");
        }

        // Cache hits are answered without taking the lock.
        if (resourcesCache.TryGetValue(name, out resourceData))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(LocalizedStrings.GetString(33033) + name);
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(LocalizedStrings.GetString(33418) + name + LocalizedStrings.GetString(33452));
        }

        // Loads and cache writes run one at a time. The cache is not checked again inside the
        // lock, so two callers that miss together each load the data.
        lock (resourcesCache)
        {
            // A null result counts as failure, so the cache never holds a null entry.
            if (!TryToLoadResourceByName(name, out var loadedData) || loadedData == null)
            {
                Log.Warn(LocalizedStrings.GetString(33443) + name);
                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(LocalizedStrings.GetString(33506) + name);
            }
            resourcesCache[name] = loadedData;
            resourceData = loadedData;
            return true;
        }
    }

    private bool TryToLoadResourceByName(string name, out byte[] resourceData)
    {
        var resourceNamespace = typeof(EmbeddedResourceSoundLibrary).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate form of the name becomes a full resource name by prefixing the namespace
        // and a separator.
        var candidates = PrepareSourceNameCandidates(name)
            .Select(x => resourceNamespace + LocalizedStrings.GetString(39160) + x)
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug(LocalizedStrings.GetString(36098) + candidates.DumpToString() + LocalizedStrings.GetString(36175));
        }

        string resourceName = null;
        // The break exits only the inner loop, so scanning continues. If several resource names
        // match, the one latest in EmbeddedResourceNames wins.
        foreach (var embeddedResourceName in EmbeddedResourceNames)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(candidate, embeddedResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The match is case-insensitive; this logs when the stored name differs in case
                // from the candidate.
                if (embeddedResourceName != candidate && Log.IsDebugEnabled)
                {
                    Log.Debug($"{LocalizedStrings.GetString(36067)}{embeddedResourceName}{LocalizedStrings.GetString(35896)}{candidate}{LocalizedStrings.GetString(35906)}");
                }
                resourceName = embeddedResourceName;
                break;
            }
        }

        // When no candidate matches any embedded name, the load fails without opening a stream.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(LocalizedStrings.GetString(45684) + name + LocalizedStrings.GetString(46496));
            }
            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(LocalizedStrings.GetString(46498) + resourceName + LocalizedStrings.GetString(36175));
        }

        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        // On a missing stream, the current resource names are listed in the debug log to help
        // diagnose the mismatch.
        if (resourceStream == null)
        {
            var allResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(LocalizedStrings.GetString(46878) + resourceName + LocalizedStrings.GetString(48331) + allResourceNames.DumpToString());
            }
            resourceData = null;
            return false;
        }

        using (resourceStream)
        {
            // The buffer is sized from the stream's reported Length and returned as filled by a
            // single Read call.
            var buffer = new byte[resourceStream.Length];
            resourceStream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{LocalizedStrings.GetString(48373)}{resourceName}{LocalizedStrings.GetString(48135)}{buffer.Length}{LocalizedStrings.GetString(48156)}");
            }
            resourceData = buffer;
            return true;
        }
    }
}
