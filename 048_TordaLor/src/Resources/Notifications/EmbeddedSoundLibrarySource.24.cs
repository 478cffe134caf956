/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named sound
 * library. The constructor scans the resource names and keeps those whose extension is in the
 * default extension set. It publishes their bare names as a read-only list. On a cache miss,
 * TryToLoadSourceByName calls TryToLoadResourceByName under a lock. That method maps the name
 * through its file-name variants to an exact manifest resource name and reads the resource into a
 * byte array. Only successful loads are cached, so a missing sound is looked up again on every
 * request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keyed case-insensitively, so "Ding" and "ding" share one entry; the dictionary is also the
    /// lock object that serializes loads.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Read once per type and reused by the constructor and by the name matching in
    /// TryToLoadResourceByName.
    /// </summary>
    private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(8621) + ManifestResourceNames.DumpToString());
        }

        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = GetDefaultExtensions();
        
        // Each resource name has the namespace prefix plus separator removed and its extension
        // dropped to form the source name. The extension test runs on the full resource name, and
        // names without an accepted extension are discarded.
        var soundLibraryResources = ManifestResourceNames
                                    .Select(x => new
                                     {
                                         InternalName = x.Replace(resourceNamespace + ResourceStrings.GetString(8292), string.Empty),
                                         InternalResourceName = x,
                                     })
                                    .Select(x => new
                                     {
                                         SourceName = Path.GetFileNameWithoutExtension(x.InternalName),
                                         x.InternalResourceName,
                                     })
                                    .Where(x => extensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                                    .Select(x => x.SourceName).ToArray();
        
        // The list is filled once here and is not changed later by this class.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundLibraryResources));
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(8257) + resourceNamespace + ResourceStrings.GetString(8290) + soundLibraryResources.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{ResourceStrings.GetString(9374)}{name}{ResourceStrings.GetString(15194)}{cache.Count}{ResourceStrings.GetString(15181)}");
        }

        // Checked without the lock, so cached sounds are returned without waiting on a load in
        // progress.
        if (cache.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(15304) + name);
            }
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(15343) + name + ResourceStrings.GetString(15238));
        }

        lock (cache)
        {
            // A false result and a null array both count as failure; nothing is cached, so a later
            // call tries the resource again.
            if (TryToLoadResourceByName(name, out var loadedResource) == false || loadedResource == null)
            {
                Log.Warn(ResourceStrings.GetString(14930) + name);
                resource = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(14921) + name);
            }
            cache[name] = loadedResource;
            resource = loadedResource;
            return true;
        }
    }

    private bool TryToLoadResourceByName(string name, out byte[] resource)
    {
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();

        // Every variant from GetFileNameVariants is prefixed with the namespace and a separator so
        // it can be compared with full manifest resource names.
        var candidateNames = GetFileNameVariants(name).Select(x => resourceNamespace + ResourceStrings.GetString(8300) + x).ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(14661) + candidateNames.DumpToString() + ResourceStrings.GetString(14595));
        }

        string resourceName = null;
        // The inner break leaves only the candidate loop, so scanning continues across all
        // manifest names and the last match wins.
        foreach (var manifestResourceName in ManifestResourceNames)
        {
            foreach (var candidateName in candidateNames)
            {
                if (string.Equals(candidateName, manifestResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (Log.IsDebugEnabled)
                    {
                        if (manifestResourceName != candidateName)
                        {
                            Log.Debug($"{ResourceStrings.GetString(14604)}{manifestResourceName}{ResourceStrings.GetString(16215)}{candidateName}{ResourceStrings.GetString(16250)}");
                        }
                    }
                    // The manifest's own spelling is kept because GetManifestResourceStream
                    // matches names case-sensitively, while the comparison above ignores case.
                    resourceName = manifestResourceName;
                    break;
                }
            }
        }
        
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(16239) + name + ResourceStrings.GetString(16179));
            }

            resource = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(16177) + resourceName + ResourceStrings.GetString(14595));
        }
        var resourceStream = assembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var resourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(15967) + resourceName + ResourceStrings.GetString(12598) + resourceNames.DumpToString());
            }

            resource = null;
            return false;
        }

        using (resourceStream)
        {
            // The buffer is sized from the stream's Length, so the whole resource is returned as
            // one array.
            byte[] bytes = new byte[resourceStream.Length];
            resourceStream.Read(bytes, 0, bytes.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(2614)}{resourceName}{ResourceStrings.GetString(636)}{bytes.Length}{ResourceStrings.GetString(613)}");
            }
            resource = bytes;
            return true;
        }
    }
}
