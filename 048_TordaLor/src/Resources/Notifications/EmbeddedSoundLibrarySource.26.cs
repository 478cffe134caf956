/*
 * Lists sound files embedded in the executing assembly and serves their bytes by library name. The
 * constructor builds the list of names from manifest resources whose extension is in the supported
 * set. TryToLoadSourceByName answers from a case-insensitive cache first. On a miss it calls
 * TryLoadResource under a lock, which matches candidate names against the manifest and reads the
 * whole resource stream, then stores the bytes in the cache.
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

internal sealed class EmbeddedSoundLibrarySource : GenericSoundLibrarySource, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// The manifest names are read once per process and shared by every instance, for both listing
    /// and lookup.
    /// </summary>
    private static readonly string[] AllResource = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys compare ignoring case, so "Ding" and "ding" share one cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resourceContents = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug($"All resources:\n{AllResource.DumpToString()}");
        var allowedExtensions = GetSupportedExtensions();
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        // The name is derived by stripping the namespace prefix plus ".Sounds." and then the
        // extension. For example "TordaLor.Resources.Notifications.Sounds.ding.wav" becomes
        // "ding". Resources outside that prefix keep their full dotted name minus the extension.
        var soundResources = AllResource
                .Select(x => new { ResourceName = x, LibraryName = Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + ".Sounds.", string.Empty)) })
                .Where(x => allowedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.ResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.LibraryName)
                .ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundResources));
        if (Log.IsDebugEnabled) Log.Debug($"Resources ({resourceNamespace}):\n{soundResources.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string libraryName, out byte[] resourceContent)
    {
        if (Log.IsDebugEnabled) Log.Debug($"Loading library {libraryName}, total sounds: {resourceContents.Count}");
        // A cache hit returns without taking the lock.
        if (resourceContents.TryGetValue(libraryName, out resourceContent))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Found built-in pattern {libraryName}");
            return true;
        }
            
        if (Log.IsDebugEnabled) Log.Debug($"Trying to unpack & cache {libraryName} from built-in resources");
        // The lock serializes unpacking, so only one resource stream is read at a time. A name
        // loaded twice simply overwrites its cache entry with the same content.
        lock (resourceContents)
        {
            if (TryLoadResource(libraryName, out var content) && content != null)
            {
                if (Log.IsDebugEnabled) Log.Debug($"TryLoad succeded, library name: {libraryName}");
                resourceContents[libraryName] = content;
                resourceContent = content;
                return true;
            }

            Log.Warn($"Failed to unpack built-in library (resource) content, library name: {libraryName}");
        }

        resourceContent = null;
        return false;
    }

    private bool TryLoadResource(string libraryName, out byte[] resource)
    {
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var exec = Assembly.GetExecutingAssembly();

        // Each candidate from GetLibraryCandidateNames is turned into a full manifest name under
        // the Sounds folder.
        var similarResourceMatches = GetLibraryCandidateNames(libraryName).Select(x => $"{resourceNamespace}.Sounds.{x}").ToArray();
        if (Log.IsDebugEnabled) Log.Debug($"Found similar built-in resources:\n\t{similarResourceMatches.DumpToString()}");

        string availableResource = null;
        // The break exits only the inner loop, so the scan goes on through every manifest name. If
        // several match, the last one in AllResource is used.
        foreach (var availableResourceName in AllResource)
        {
            for (var i = 0; i < similarResourceMatches.Length; i++)
            {
                var similarResourceName = similarResourceMatches[i];
                if (!string.Equals(similarResourceName, availableResourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // A case-insensitive match whose exact text differs is logged, so the manifest's
                // own casing is what gets opened.
                if (availableResourceName != similarResourceName)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Will try use resource name {availableResourceName} for desired library name {similarResourceName}");
                }
                availableResource = availableResourceName;
                break;
            }
        }
            
        if (string.IsNullOrEmpty(availableResource))
        {
            if (Log.IsDebugEnabled) Log.Debug($"Failed to find resource by name {libraryName}");
            resource = null;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug($"Loading built-in resource {availableResource}");
        // The manifest's own name is passed here, not the requested name, so
        // GetManifestResourceStream gets the exact text that was listed.
        var stream = exec.GetManifestResourceStream(availableResource);
        if (stream == null)
        {
            var allRes = exec.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug($"Cannot find built-in resource {availableResource}, all resources:\n{allRes.DumpToString()}");
            resource = null;
            return false;
        }
        using (stream)
        {
            // The buffer is sized from the stream's Length, so one Read call is asked to fill the
            // whole resource.
            var resourceBytes = new byte[stream.Length];
            stream.Read(resourceBytes, 0, resourceBytes.Length);
            if (Log.IsDebugEnabled) Log.Debug($"Successfully loaded built-in resource {availableResource}, size: {resourceBytes.Length}"); 

            resource = resourceBytes;
            return true;
        }
    }
}
