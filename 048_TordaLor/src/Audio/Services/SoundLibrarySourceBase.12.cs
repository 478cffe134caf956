/*
 * Base for sound sources that load audio bytes by name, with helpers that swap a file's extension
 * for each supported one, so "alarm.ogg" gives {"alarm.mp3", "alarm.wav"}.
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

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] bytes);

    /// <summary>
    /// Builds a new set on each call, so a caller can change it without affecting later calls.
    /// </summary>
    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>
        {
            ".mp3",
            ".wav"
        };
    }

    protected ISet<string> GetAlternateFileNames(string fileName)
    {
        return new HashSet<string>(GetDefaultExtensions()
            .Select(x => Path.ChangeExtension(fileName, x)));
    }
}
