/*
 * Exposes the audio files embedded in this assembly under this class's namespace as a named sound
 * library and serves their bytes on request. The constructor builds the list of short names from
 * the manifest resource names, keeping those whose extension is supported. TryToLoadSourceByName
 * answers from an in-memory cache when it can; otherwise it calls GetResource under a lock and
 * caches a successful result. GetResource turns the requested name into full resource names and
 * copies the matching embedded stream into a byte array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class NotificationSoundsSource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    /// <summary>
    /// Keys compare case-insensitively, so "Ding" and "ding" share one entry; only successful loads
    /// are stored, so a missing name is searched again on every call.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> SourceNameValue;

#pragma warning disable S3604
#pragma warning disable S3353
    public NotificationSoundsSource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("List of internal resources:\n" + AssemblyResourceNames.DumpToString());
        }

        var embeddedResourceExtensions = GetSupportedExtensions();
        // For example "TordaLor.Resources.Notifications.ding.wav" loses the namespace prefix and
        // then its extension, giving "ding", provided ".wav" is one of the supported extensions.
        var availableAudioSources =
            AssemblyResourceNames
                .Select(x => new { InternalResourceName = x, ShortName = Path.GetFileNameWithoutExtension(x.Replace(typeof(NotificationSoundsSource).Namespace + ".", string.Empty)) })
                .Where(x => embeddedResourceExtensions.Any(x1 => string.Equals(x1, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.ShortName)
                .ToArray();

        SourceNameValue = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableAudioSources));
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Notification Sound source: " + typeof(NotificationSoundsSource).Namespace + ", list of sounds:\n" + availableAudioSources.DumpToString());
        }
    }
#pragma warning restore S3353
#pragma warning restore S3604

    public override ReadOnlyObservableCollection<string> SourceName => SourceNameValue;

    public override bool TryToLoadSourceByName(string name, out byte[] content)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"looking for {name}, cached sources: {cache.Count}");
        }

        // Cache hits are read without taking the lock.
        if (cache.TryGetValue(name, out content))
        {
            Log.Debug($"Using cached copy of sound resource: {name}");
            return true;
        }

        Log.Debug($"Sound {name} is not cached, performing load...");

        // Two callers that miss at the same time both load the resource in turn, and the later one
        // overwrites the entry with equal bytes.
        lock (cache)
        {
            {
                if (!GetResource(name, out var bytes) || bytes == null)
                {
                    Log.Warn($"Sound could not be found in internal resources of {nameof(NotificationSoundsSource)}: {name}");
                    content = null;
                    return false;
                }

                Log.Debug($"Adding notification sound {name} to cache...");
                cache[name] = bytes;
                content = bytes;
                return true;
            }
        }
    }

    private static readonly IFluentLog Log = typeof(NotificationSoundsSource).PrepareLogger();

    /// <summary>
    /// Captured once when the type is initialised and shared by the constructor and every lookup.
    /// </summary>
    private static readonly string[] AssemblyResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private bool GetResource(string name, out byte[] bytes)
    {
        // Each candidate file name built by the base class for the requested name is prefixed with
        // the namespace, so it can be compared with manifest resource names directly.
        var resourceExtensions = GetFileNamesWithExtensions(name).Select(x => typeof(NotificationSoundsSource).Namespace + "." + x).ToArray();
        var executingAssembly = Assembly.GetExecutingAssembly();

        if (Log.IsDebugEnabled)
        {
            Log.Debug("looking for sound, possible resource names: " + resourceExtensions.DumpToString());
        }

        string sourceName = null;
        // The break leaves only the inner loop, so scanning continues and the last manifest entry
        // that matches any candidate is the one selected.
        for (var i = 0; i < AssemblyResourceNames.Length; i++)
        {
            var possibleName = AssemblyResourceNames[i];
            for (var j = 0; j < resourceExtensions.Length; j++)
            {
                var possibleSource = resourceExtensions[j];
                if (string.Equals(possibleSource, possibleName, StringComparison.OrdinalIgnoreCase))
                {
                    // Only logs when the match succeeded by ignoring case, i.e. the casing
                    // differs.
                    if (possibleName != possibleSource && Log.IsDebugEnabled)
                    {
                        Log.Debug($"Best matched source: {possibleName}/{possibleSource}");
                    }
                    sourceName = possibleName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(sourceName))
        {
            Log.Debug($"Couldn't find sound resource with name {name}");
            bytes = null;
            return false;
        }
            
        Log.Debug($"Selected sound resource stream: {sourceName}");
        var soundResourceStream = executingAssembly.GetManifestResourceStream(sourceName);
        if (soundResourceStream == default)
        {
            var availableSourceNames = executingAssembly.GetManifestResourceNames();
            Log.Debug($"Couldn't load resource {sourceName}, resource is NULL. Available source names: {availableSourceNames.DumpToString()}");

            bytes = null;
            return false;
        }

        using (soundResourceStream)
        {
            // The buffer is sized from the stream's Length and filled by a single Read call
            // starting at offset zero.
            bytes = new byte[soundResourceStream.Length];
            soundResourceStream.Read(bytes, offset: 0, bytes.Length);
            Log.Debug($"Resource {sourceName} has been loaded, it's length is {bytes.Length}");
            return true;
        }
    }

}
