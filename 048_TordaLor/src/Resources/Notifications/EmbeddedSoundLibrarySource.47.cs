/*
 * Exposes sound files embedded in the executing assembly as a named library and loads their bytes
 * on demand. The constructor scans the manifest resource names once. It keeps those whose
 * extension is in the supported set and publishes their file names, without extension, as a fixed
 * read-only list. TryToLoadSourceByName checks a case-insensitive byte cache first. On a miss it
 * calls TryLoadFromResources under a lock to resolve the name to a manifest resource. Successful
 * loads are cached, but failures are not, so each retry scans again.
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
    /// Read once per type and shared by every instance; both the constructor's discovery and the
    /// per-name lookup match against this array.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    /// <summary>
    /// Keys ignore case, so "Alert" and "alert" hit the same cached bytes.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceNames;

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Discovered sound resources:\n" + ResourceNames.DumpToString());
        }

        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();

        // Each source name comes from stripping the namespace and separator text from the resource
        // name, then dropping the extension. The filter tests the extension of the full resource
        // name, ignoring case.
        var discoveredResources = ResourceNames
            .Select(resourceName => new
            {
                InternalResourceName = resourceName,
                SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace(resourceNamespace + bmokeyblzx.khietgrmwe(34236), string.Empty)),
            })
            .Where(resource => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(resource => resource.SourceName)
            .ToArray();

        // The inner collection is not kept anywhere else, so the exposed list never changes after
        // construction.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(discoveredResources));

        if (Log.IsDebugEnabled)
        {
            Log.Debug(bmokeyblzx.khietgrmwe(33798) + resourceNamespace + bmokeyblzx.khietgrmwe(40393) + discoveredResources.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
    {
       if (Log.IsDebugEnabled)
       {
           Log.Debug($"{bmokeyblzx.khietgrmwe(40413)}{name}{bmokeyblzx.khietgrmwe(40433)}{cache.Count}{bmokeyblzx.khietgrmwe(40443)}");
       }
       // The cache is read without the lock, so repeat loads of a name return the cached array
       // directly.
       if (cache.TryGetValue(name, out resourceData))
       {
           if (Log.IsDebugEnabled)
           {
               Log.Debug(bmokeyblzx.khietgrmwe(40445) + name);
           }
           return true;
       }

       if (Log.IsDebugEnabled)
       {
           Log.Debug(bmokeyblzx.khietgrmwe(39952) + name + bmokeyblzx.khietgrmwe(44633));
       }

       // Locking the cache serializes resource loads for this instance. A name that fails to
       // resolve or read logs a warning and returns false with null data.
       lock (cache)
       {
           var loaded = TryLoadFromResources(name, out var data);
           if (!(loaded && (data is { })))
           {
               Log.Warn(bmokeyblzx.khietgrmwe(44642) + name);
               resourceData = null;
               return false;
           }
           if (Log.IsDebugEnabled)
           {
               Log.Debug(bmokeyblzx.khietgrmwe(42614) + name);
           }

           cache[name] = data;
           resourceData = data;
           return true;
        }
    }

    private bool TryLoadFromResources(string name, out byte[] resourceData)
    {
        var assembly = Assembly.GetExecutingAssembly();

        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each candidate path from GetSourcePaths gets the namespace and separator prepended to
        // form a full manifest resource name.
        var sourcePaths = GetSourcePaths(name)
            .Select(path => resourceNamespace + bmokeyblzx.khietgrmwe(34261) + path)
            .ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug(bmokeyblzx.khietgrmwe(42350) + sourcePaths.DumpToString() + bmokeyblzx.khietgrmwe(42388));
        }

        string resourceName = null;
        // The break only leaves the inner loop, so scanning continues over all resource names and
        // the last matching one in ResourceNames is kept. The resource's own casing is used, not
        // the requested one.
        foreach (var candidate in ResourceNames)
        {
            foreach (var sourcePath in sourcePaths)
            {
                if (string.Equals(sourcePath, candidate, StringComparison.OrdinalIgnoreCase))
                {
                    // Only logged when the match succeeded through case-insensitive comparison
                    // alone.
                    if (candidate != sourcePath && Log.IsDebugEnabled)
                    {
                        Log.Debug($"{bmokeyblzx.khietgrmwe(42395)}{candidate}{bmokeyblzx.khietgrmwe(42421)}{sourcePath}{bmokeyblzx.khietgrmwe(42434)}");
                    }
                    resourceName = candidate;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(bmokeyblzx.khietgrmwe(41985) + name + bmokeyblzx.khietgrmwe(42029));
            }

            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(bmokeyblzx.khietgrmwe(42031) + resourceName + bmokeyblzx.khietgrmwe(42388));
        }

        // The stream is disposed when the method returns, on every path after this line.
        using var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream is null)
        {
            var existingResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(bmokeyblzx.khietgrmwe(42048) + resourceName + bmokeyblzx.khietgrmwe(42075) + existingResources.DumpToString());
            }

            resourceData = null;
            return false;
        }

        // The buffer is sized from the stream length and filled by a single Read call.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{bmokeyblzx.khietgrmwe(42096)}{resourceName}{bmokeyblzx.khietgrmwe(42114)}{buffer.Length}{bmokeyblzx.khietgrmwe(42139)}");
        }

        resourceData = buffer;
        return true;
    }
}
