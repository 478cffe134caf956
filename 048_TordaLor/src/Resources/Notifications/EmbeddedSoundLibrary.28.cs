/*
 * Exposes sound data embedded as manifest resources of the executing assembly, keyed by a short
 * source name. The constructor filters the assembly's resource names by the supported extensions
 * and publishes their short names once as a read-only observable list. TryToLoadSourceByName
 * serves bytes from a case-insensitive cache and otherwise, under a lock, asks
 * TryLoadFromResources to find and read the resource, caching what it returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed partial class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per type, and reused by both the constructor and every resource lookup.
    /// </summary>
    private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Alert" and "alert" share one cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> sourcesByName = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(19932) + ManifestResourceNames.DumpToString());
        }
        var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var extensions = GetSupportedExtensions();
        // Each manifest name has the namespace prefix and separator removed, then its last
        // extension dropped, e.g. "beep.wav" becomes "beep"; only entries whose
        // InternalResourceName extension is in the supported list survive.
        var names = ManifestResourceNames
            .Select(_ => new EmbeddedResourceEntry<string, string>(_, Path.GetFileNameWithoutExtension(_.Replace(resourceNamespace + ResourceStrings.GetString(19724), string.Empty))))
            .Where(_ => extensions.Any(extension => string.Equals(extension, Path.GetExtension(_.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(_ => _.SourceName)
            .ToArray();

        // The list is built once here and is not changed afterwards.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));

        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(19753) + resourceNamespace + ResourceStrings.GetString(22350) + names.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        var f = default(bool);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{ResourceStrings.GetString(22149)}{name}{ResourceStrings.GetString(21977)}{sourcesByName.Count}{ResourceStrings.GetString(21288)}");
        }
        // Cache hits return without taking the lock.
        if (sourcesByName.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(21268) + name);
            }
            return true;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(21373) + name + ResourceStrings.GetString(23621));
        }
        lock (sourcesByName)
        {
            // On failure nothing is cached and resource is null, so a later call for the same name
            // tries the resources again.
            if (!TryLoadFromResources(name, out var audioLevels) || audioLevels == null)
            {
                Log.Warn(ResourceStrings.GetString(23482) + name);
                resource = null;
                return false;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(26159) + name);
            }
            // The indexer adds or replaces, so storing a name that is already present does not
            // throw.
            sourcesByName[name] = audioLevels;
            resource = audioLevels;
            f = true;
        }
        return f;
    }

    private bool TryLoadFromResources(string name, out byte[] resource)
    {
        var typeScope = typeof(EmbeddedSoundLibrary).Namespace;

        // Each name from GetFileNamesWithExtensions becomes a full manifest name under this class's namespace.
        // These are tried in the order they come.
        var parts = GetFileNamesWithExtensions(name)
            .Select(x => typeScope + ResourceStrings.GetString(19822) + x)
            .ToArray();

        var currentAssembly = Assembly.GetExecutingAssembly();

        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(25951) + parts.DumpToString() + ResourceStrings.GetString(25751));
        }
        string? matchingResource = null;
        // The inner break only ends the scan of parts; the outer loop keeps going, so the last
        // manifest name (in manifest order) that matches any part is the one kept.
        foreach (var resourceName in ManifestResourceNames)
        {
            var candidate = resourceName;
            for (var index = 0; index < parts.Length; index++)
            {
                var part = parts[index];
                if (string.Equals(part, candidate, StringComparison.OrdinalIgnoreCase))
                {
                    // Matching ignores case, so a hit whose case differs from the requested part
                    // is logged before it is accepted.
                    if (candidate != part)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{ResourceStrings.GetString(25811)}{resourceName}{ResourceStrings.GetString(25657)}{part}{ResourceStrings.GetString(25629)}");
                        }
                    }
                    matchingResource = resourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(matchingResource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(25293) + name + ResourceStrings.GetString(25207));
            }
            resource = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(25180) + matchingResource + ResourceStrings.GetString(25751));
        }
        // GetManifestResourceStream returns null when the assembly has no resource by that name.
        var s = currentAssembly.GetManifestResourceStream(matchingResource);
        if (s == null)
        {
            var resources = currentAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(25065) + matchingResource + ResourceStrings.GetString(25040) + resources.DumpToString());
            }
            resource = null;
            return false;
        }

        // The stream is disposed once its contents have been copied into the array.
        using (s)
        {
            // The buffer is sized from the stream's Length and filled by a single Read call.
            var bytes = new byte[s.Length];
            s.Read(bytes, 0, bytes.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(24889)}{matchingResource}{ResourceStrings.GetString(24871)}{bytes.Length}{ResourceStrings.GetString(24866)}");
            }
            resource = bytes;
            return true;
        }
    }
}
