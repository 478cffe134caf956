/*
 * Lists the notification sounds embedded as manifest resources in the executing assembly and loads
 * their bytes on demand. The constructor keeps resource names whose extension is a supported sound
 * extension, strips the namespace prefix and the extension, and exposes the resulting names as a
 * read-only collection. TryToLoadSourceByName checks a case-insensitive cache first, then, under a
 * lock, matches the name against candidate file names and reads the matching resource stream into
 * a byte array. Successful loads are cached; failures return false with a null value and are not
 * cached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reactive.Concurrency;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once for the type and shared by the constructor and the lookup method.
    /// </summary>
    private static readonly string[] AssemblyResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    /// <summary>
    /// Keys compare case-insensitively, so "Bell" and "bell" share one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> content = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> outputDevices;

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) { Log.Debug($"Internal notification sound resources list:\n{AssemblyResources.DumpToString()}"); }

        var assemblyName = typeof(EmbeddedSoundLibrarySource).Namespace;
        var soundExtensions = GetSupportedExtensions();
        // For example, "TordaLor.Resources.Notifications.bell.wav" becomes "bell" if ".wav" is a
        // supported extension. The extension test runs on the full resource name, so unsupported
        // files are dropped before their names are shortened.
        var resourcesList = AssemblyResources.Select(x => new
                {
                    InternalResourceName = x,
                    SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{assemblyName}.", string.Empty)),
                })
                .Where(x => soundExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
            .ToArray();
        outputDevices = new ReadOnlyObservableCollection<string>(
            new ObservableCollection<string>(
                resourcesList
            )
        );
        if (Log.IsDebugEnabled) { Log.Debug($"[AssemblyResourcesBasedNotificationSoundLibrary.{assemblyName}] Internal notification sound resources list:\n{resourcesList.DumpToString()}"); }
    }

    public override ReadOnlyObservableCollection<string> SourceName => outputDevices;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] value)
    {
        if (Log.IsDebugEnabled) { Log.Debug($"[EmbeddedNotificationSoundLibrary.{sourceName}] Trying to find asset with name, current cache {content.Count}..."); }
        if (content.TryGetValue(sourceName, out value))
        {
            if (Log.IsDebugEnabled) { Log.Debug($"Found cached asset {sourceName}"); }
            return true;
        }
        if (Log.IsDebugEnabled) { Log.Debug($"Cache missed, locking for {sourceName}"); }
        lock (content)
        {
            // A null result counts as a failure even when the loader reports success.
            if (!TryToLoadSoundFileResourceByResourceName(sourceName, out value) || value == default)
            {
                Log.Warn($"Failed to retrieve embedded sound resource {sourceName}");
                value = null;
                return false;
            }
            if (Log.IsDebugEnabled) { Log.Debug($"Assembly asset was retrieved: {sourceName}"); }
            content[sourceName] = value;
            return true;
        }
    }

    private bool TryToLoadSoundFileResourceByResourceName(string resourceName, out byte[] content)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var assemblyName = typeof(EmbeddedSoundLibrarySource).Namespace;
        // The candidate names from GetPossibleFileNames are prefixed with the namespace to form
        // full manifest resource names.
        var expectedResources = GetPossibleFileNames(resourceName).Select(x => $"{assemblyName}.{x}").ToArray();
        if (Log.IsDebugEnabled) { Log.Debug($"Target resources: {expectedResources.DumpToString()}"); }
        string expectedResource = default;
        // The break leaves only the inner loop, so the outer loop keeps scanning and the last
        // matching resource in AssemblyResources is the one kept.
        foreach (var resource in AssemblyResources)
        foreach (var item in expectedResources)
            if (string.Equals(item, resource, StringComparison.OrdinalIgnoreCase))
            {
                if (resource != item)
                {
                    if (Log.IsDebugEnabled) { Log.Debug($"Found embedded resource [{resource}] that matches [{item}]"); }
                }
                expectedResource = resource;
                break;
            }

        if (string.IsNullOrEmpty(expectedResource))
        {
            if (Log.IsDebugEnabled) { Log.Debug($"Desired resource {resourceName} was not found"); }
            content = null;
            return false;
        }

        if (Log.IsDebugEnabled) { Log.Debug($"Found resource [{expectedResource}], trying to open it..."); }

        // A null stream is reported as a failure, and the full resource list is logged for
        // diagnosis.
        var resourceStream = assembly.GetManifestResourceStream(expectedResource);
        if (resourceStream == default)
        {
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) { Log.Debug($"The stream for required asset [{expectedResource}] is empty, available resources\n{availableResources.DumpToString()}"); }
            content = null;
            return false;
        }
        var value = resourceStream;
        try
        {
            // The out array is assigned before reading, sized from the stream's Length, and filled
            // by a single Read call whose returned count is discarded.
            var value2 = (content = new byte[value.Length]);
            _ = value.Read(value2, 0, value2.Length);
            if (Log.IsDebugEnabled) { Log.Debug($"Resource {expectedResource} content was fetched, length: {value2!.Length}"); }
            return true;
        }
        finally
        {
            // Runs on both success and exception, so the resource stream is always released.
            value?.Dispose();
        }
    }
}
