/*
 * Serves sound data embedded as manifest resources in the executing assembly, addressed by a short
 * name without namespace prefix or extension. The constructor scans the resource names once, keeps
 * those with a supported extension, and exposes their stripped names as a read-only collection.
 * TryToLoadSourceByName checks a case-insensitive byte cache first. On a miss it locks the cache
 * and calls TryToLoadFromResources, which builds candidate resource names, finds a
 * case-insensitive match and reads its stream. Failed loads are not cached, so the same name is
 * searched again on every call.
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

internal sealed class SoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(SoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Read once per type; the constructor and every lookup compare against this array rather than
    /// querying the assembly again.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> knownSourceNames;

    /// <summary>
    /// Keys ignore case, so requests for differently cased versions of one name share a single
    /// entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public SoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug(ResourceStrings.GetString(22613) + ResourceNames.DumpToString());
        var namespacePrefix = typeof(SoundLibrarySource).Namespace;
        var extensions = GetSupportedExtensions();
        // Each resource name loses the namespace prefix and its separator string, then its
        // extension; the filter tests the extension of the full resource name against the
        // supported list, ignoring case.
        var sourceNames = ResourceNames.Select(resourceName => new
        {
            InternalResourceName = resourceName,
            SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace(namespacePrefix + ResourceStrings.GetString(22577), string.Empty))
        }).Where(entry => extensions.Any(extension => string.Equals(extension, Path.GetExtension(entry.InternalResourceName), StringComparison.OrdinalIgnoreCase))).Select(entry => entry.SourceName).ToArray();
        // The list is fixed after construction, and callers get only a read-only view of it.
        knownSourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        if (Log.IsDebugEnabled) Log.Debug(ResourceStrings.GetString(22548) + namespacePrefix + ResourceStrings.GetString(22726) + sourceNames.DumpToString());
    }

    public override ReadOnlyObservableCollection<string> SourceName => knownSourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
    {
        bool result = default;
        if (Log.IsDebugEnabled)
            Log.Debug(ResourceStrings.GetString(22896) + name + ResourceStrings.GetString(22879) +
                      cache.Count + ResourceStrings.GetString(22823));
        // A hit hands back the cached array itself, so every caller of the same name shares one
        // array.
        if (cache.TryGetValue(name, out resourceData))
        {
            if (Log.IsDebugEnabled)
                Log.Debug(ResourceStrings.GetString(22925) + name);
            return true;
        }

        if (Log.IsDebugEnabled)
            Log.Debug(ResourceStrings.GetString(16593) + name + ResourceStrings.GetString(20129));

        // Loading and the cache write happen under a lock on the cache object, while the hit check
        // above runs outside it.
        lock (cache)
        {
            // A null array counts as failure even when the loader reports success; the caller then
            // gets null and false, and nothing is stored.
            if (!TryToLoadFromResources(name, out var loadedData) || loadedData == null)
            {
                Log.Warn(ResourceStrings.GetString(20256) + name);
                resourceData = null;
                return result;
            }

            if (Log.IsDebugEnabled) Log.Debug(ResourceStrings.GetString(20459) + name);
            cache[name] = loadedData;
            resourceData = loadedData;
            result = true;
        }

        return result;
    }

    private bool TryToLoadFromResources(string name, out byte[] resourceData)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var rootNamespace = typeof(SoundLibrarySource).Namespace;
        // Each name from GetFileNamesWithExtensions gets the namespace and a separator prepended,
        // giving full manifest resource names to compare.
        var candidateNames = GetFileNamesWithExtensions(name)
            .Select(candidate => rootNamespace + ResourceStrings.GetString(22771) + candidate).ToArray();
        if (Log.IsDebugEnabled)
            Log.Debug(ResourceStrings.GetString(18837) + candidateNames.DumpToString() + ResourceStrings.GetString(18962));
        string? matchedResourceName = null;
        // Every resource is compared with every candidate. The break only leaves the inner loop,
        // so scanning continues and the last matching resource wins.
        foreach (var resourceName in ResourceNames)
        {
            foreach (var candidateName in candidateNames)
            {
                if (!string.Equals(candidateName, resourceName, StringComparison.OrdinalIgnoreCase)) continue;
                // This logs only when the match differs from the candidate in letter case.
                if (resourceName != candidateName)
                    if (Log.IsDebugEnabled)
                        Log.Debug(ResourceStrings.GetString(19164) + resourceName + ResourceStrings.GetString(19077) +
                                  candidateName + ResourceStrings.GetString(19242));
                matchedResourceName = resourceName;
                break;
            }
        }

        if (string.IsNullOrEmpty(matchedResourceName))
        {
            if (Log.IsDebugEnabled)
                Log.Debug(ResourceStrings.GetString(29403) + name + ResourceStrings.GetString(30878));
            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled)
            Log.Debug(ResourceStrings.GetString(31082) + matchedResourceName + ResourceStrings.GetString(18962));
        // A null stream ends the load with false, after logging every resource name the assembly
        // reports.
        var resourceStream = assembly.GetManifestResourceStream(matchedResourceName);
        if (resourceStream == null)
        {
            var allResourceNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
                Log.Debug(ResourceStrings.GetString(31258) + matchedResourceName + ResourceStrings.GetString(31461) +
                          allResourceNames.DumpToString());
            resourceData = null;
            return false;
        }

        using (var stream = resourceStream)
        {
            // The buffer is sized from the stream's Length and filled by one Read call. The method
            // returns that array as it is.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
                Log.Debug(ResourceStrings.GetString(31434) + matchedResourceName + ResourceStrings.GetString(31405) +
                          buffer.Length + ResourceStrings.GetString(31603));
            resourceData = buffer;
            return true;
        }
    }
}
