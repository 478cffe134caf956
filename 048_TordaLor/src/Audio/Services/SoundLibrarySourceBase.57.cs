/*
 * Base for sound sources that expose names and load raw bytes by name, with helpers for the mp3
 * and wav extensions.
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

    public abstract bool TryToLoadSourceByName(string source, out byte[] loadedResult);

    protected ISet<string> GetWantedFileExtensions()
    {
        return new HashSet<string>(new[] { "mp3", "wav" });
    }
    /// <summary>
    /// Path.ChangeExtension swaps the extension in, so "a/b.ogg" gives {"a/b.mp3", "a/b.wav"}.
    /// </summary>
    protected ISet<string> StripExtensions(string path)
    {
        return new HashSet<string>(GetWantedFileExtensions().Select(x => Path.ChangeExtension(path, x)));
    }
}
