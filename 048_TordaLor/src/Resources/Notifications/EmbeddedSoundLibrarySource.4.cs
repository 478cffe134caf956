/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named sound
 * library, loading their bytes on demand. The constructor lists the resource names once, keeps
 * those with a supported extension and publishes their bare names. TryToLoadSourceByName serves
 * repeat requests from a case-insensitive byte cache and otherwise calls TryToLoadResource, which
 * maps the name to a resource and reads its stream.
 */
using System;
using System.Collections.Concurrent;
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
    /// Captured once per type; the constructor and every lookup search this array, not the
    /// assembly's live resource list.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so requests for "Ping" and "ping" share one cached array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(28647) + ResourceNames.DumpToString());
        var resourceNamespace = GetType().Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // Each resource name has the namespace plus the looked-up separator removed and its
        // extension dropped to form the source name. Only resources whose extension equals one
        // from GetSupportedExtensions, ignoring case, are kept.
        var availableSourceNames = ResourceNames
            .Select(resourceName => (ResourceName: resourceName, SourceName: Path.GetFileNameWithoutExtension(resourceName.Replace(resourceNamespace + StringLookup.GetString(28537), string.Empty))))
            .Where(mapping => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(mapping.ResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(mapping => mapping.SourceName)
            .ToArray();
        // The inner collection is built from the array and wrapped read-only, so callers can
        // observe but not change the list.
        sourceNames = new(new(availableSourceNames));
        if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(28588) + resourceNamespace + StringLookup.GetString(28539) + availableSourceNames.DumpToString());
    }

    public override System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(27144) + name + StringLookup.GetString(27614) + resourceCache.Count + StringLookup.GetString(27628));
        // The cache is read before taking the lock, so requests for an already loaded name never
        // wait on another thread's load.
        if (resourceCache.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(27630) + name);
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(27520) + name + StringLookup.GetString(27483));
        // Only the loading step is serialized, by locking on the cache object itself.
        lock (resourceCache)
        {
            byte[] loadedResource;
            // A successful load that returns null is treated as a failure and is not cached.
            if (TryToLoadResource(name, out loadedResource) && loadedResource != null)
            {
                if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(29539) + name);
                resourceCache[name] = loadedResource;
                resource = loadedResource;
                return true;
            }

            Log.Warn(StringLookup.GetString(27465) + name);
        }

        // Reached after the warning, so a failed lookup always yields false with a null resource.
        resource = null;
        return false;
    }

    private bool TryToLoadResource(string name, out byte[] resource)
    {
        Assembly assembly;
        string[] candidateNames;
        string resolvedName = default;
        var resourcePrefix = GetType().Namespace;
        assembly = Assembly.GetExecutingAssembly();
        // GetFileNamesWithExtensions expands the bare name into file names, each prefixed with the
        // namespace and the looked-up separator to form a full resource name.
        candidateNames = GetFileNamesWithExtensions(name).Select(candidate => resourcePrefix + StringLookup.GetString(28447) + candidate).ToArray();
        if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(31762) + candidateNames.DumpToString() + StringLookup.GetString(31784));
        foreach (var existingResource in ResourceNames)
        {
            foreach (var candidateName in candidateNames)
            {
                // Matching ignores case, so a request can differ in casing from the embedded
                // resource name.
                if (!string.Equals(candidateName, existingResource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The stored resource name is kept, and the differing casing is logged.
                if (existingResource != candidateName && Log.IsDebugEnabled)
                {
                    Log.Debug(StringLookup.GetString(31781) + existingResource + StringLookup.GetString(32207) + candidateName + StringLookup.GetString(32152));
                }

                resolvedName = existingResource;
                break;
            }
        }

        // No candidate matched any embedded resource, so nothing is opened.
        if (string.IsNullOrEmpty(resolvedName))
        {
            if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(19649) + name + StringLookup.GetString(19548));
            resource = default;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(19550) + resolvedName + StringLookup.GetString(31784));
        // The using declaration disposes the stream when the method returns on any path below.
        using var resourceStream = assembly.GetManifestResourceStream(resolvedName!);
        if (resourceStream == null)
        {
            var existingNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(19575) + resolvedName + StringLookup.GetString(19480) + existingNames.DumpToString());
            resource = default;
            return false;
        }

        // The buffer is sized from the stream's Length, and a single Read call fills it.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);
        if (Log.IsDebugEnabled) Log.Debug(StringLookup.GetString(19962) + resolvedName + StringLookup.GetString(19849) + buffer.Length + StringLookup.GetString(19889));
        resource = buffer;
        return true;
    }
}
