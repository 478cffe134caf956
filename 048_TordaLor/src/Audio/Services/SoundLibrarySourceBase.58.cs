/*
 * Base for sound sources that return audio bytes by name, with helpers that turn one source name
 * into candidate file names using the default extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] sourceResult);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(new[] { ".wav", ".mp3" });
    }

    /// <summary>
    /// For example, "alarm.ogg" yields "alarm.wav" and "alarm.mp3", and a name without an extension
    /// has each extension appended.
    /// </summary>
    protected ISet<string> GetFileNamesWithExtensions(string sourceName)
    {
        return new HashSet<string>(
            GetDefaultExtensions()
                .Select(x => Path.ChangeExtension(sourceName, x)));
    }
}
