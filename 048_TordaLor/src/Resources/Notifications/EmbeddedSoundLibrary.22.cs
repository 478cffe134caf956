/*
 * Exposes sound files embedded in the executing assembly as a named sound library. The constructor
 * builds the list of short names once: it keeps manifest resources whose extension the base class
 * supports, then strips the namespace prefix and the extension. TryToLoadSourceByName first checks
 * a cache that ignores case. On a miss it resolves the name under a lock, trying each full
 * manifest name built from GetFileNamesWithExtensions, and reads the whole resource into a byte
 * array. Successful loads are cached; failed ones are not, so each retry searches again.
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
    /// Read once when the type loads; both the name listing and the loader's matching scan this
    /// same array.
    /// </summary>
    private static readonly string[] EmbeddedResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys ignore case, so "Alert" and "alert" share one cached array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(StringResources.GetString(16089) + EmbeddedResourceNames.DumpToString());
        }

        var rootNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var extensions = GetSupportedExtensions();
        // The filter tests the extension of the full manifest name, ignoring case, while the name
        // kept drops the namespace prefix and the extension.
        var sourceNames = EmbeddedResourceNames.Select(resourceName => new { InternalResourceName = resourceName, SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace(rootNamespace + StringResources.GetString(16341), string.Empty)) })
            .Where(mapping => extensions.Any(extension => string.Equals(extension, Path.GetExtension(mapping.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(mapping => mapping.SourceName).ToArray();
        // Fixed after construction: nothing adds to or removes from the inner collection later.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug(StringResources.GetString(16024) + rootNamespace + StringResources.GetString(9486) + sourceNames.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringResources.GetString(9760)}{name}{StringResources.GetString(10213)}{resourceCache.Count}{StringResources.GetString(11792)}");
        }

        // This hit path takes no lock; only misses go on to the locked load below.
        if (resourceCache.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringResources.GetString(11802) + name);
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(StringResources.GetString(12053) + name + StringResources.GetString(10453));
        }
            
        var syncRoot = resourceCache;
        // Misses are resolved one at a time because they share this lock on the cache object.
        lock (syncRoot)
        {
            if (TryToLoadEmbeddedResource(name, out var loadedResource) && loadedResource != null)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(StringResources.GetString(10492) + name);
                }

                resourceCache[name] = loadedResource;
                resource = loadedResource;
                return true;
            }
                
            // Nothing is cached for a failed name, so every later request for it repeats the full
            // search and logs this warning again.
            Log.Warn(StringResources.GetString(10449) + name);
            resource = null;
            return false;
        }
    }
        
    private bool TryToLoadEmbeddedResource(string name, out byte[] resource)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var prefix = typeof(EmbeddedSoundLibrary).Namespace;
        // Each name produced by GetFileNamesWithExtensions becomes a full manifest name under this type's
        // namespace.
        var candidates = GetFileNamesWithExtensions(name).Select(candidateName => prefix + StringResources.GetString(16343) + candidateName).ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringResources.GetString(10555)}{candidates.DumpToString()}{StringResources.GetString(10945)}");
        }
            
        string resourceName = null;
        // The break leaves only the candidate loop, and the outer loop keeps scanning. If two
        // embedded names each match a candidate, the one later in the array wins.
        foreach (var embeddedResourceName in EmbeddedResourceNames)
        {
            for (int candidateIndex = 0; candidateIndex < candidates.Length; candidateIndex++)
            {
                var candidate = candidates[candidateIndex];
                if (string.Equals(candidate, embeddedResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    // A match that differs only in case is still accepted; the difference is only
                    // logged.
                    if (embeddedResourceName != candidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{StringResources.GetString(10904)}{embeddedResourceName}{StringResources.GetString(10930)}{candidate}{StringResources.GetString(10915)}");
                        }
                    }

                    resourceName = embeddedResourceName;
                    break;
                }
            }
        }
            
        // resourceName is still null when no candidate matched any embedded name.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringResources.GetString(10927) + name + StringResources.GetString(10867));
            }

            resource = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(StringResources.GetString(10877) + resourceName + StringResources.GetString(10945));
        }
            
        // Resolution used the cached name array, but the stream is fetched by name here and can
        // still be null, so that case returns false.
        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var manifestResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringResources.GetString(10862) + resourceName + StringResources.GetString(10753) + manifestResourceNames.DumpToString());
            }
                
            resource = null;
            return false;
        }

        using var stream = resourceStream;
        // The buffer is sized from the stream's Length and filled from offset zero by one Read
        // call.
        var buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringResources.GetString(10814)}{resourceName}{StringResources.GetString(10792)}{buffer.Length}{StringResources.GetString(11223)}");
        }
            
        resource = buffer;
        return true;
    }
}
