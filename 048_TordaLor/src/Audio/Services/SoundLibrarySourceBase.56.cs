/*
 * Base for sound sources that load file contents by name, giving subclasses the fixed set of
 * playable extensions and the candidate file names a request maps to.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string fileName, out byte[] content);

    protected ISet<string> GetSupportedExtensions()
    {
        // A new set is built on every call, so callers may change it freely.
        return new HashSet<string>(new[] { ".mp3", ".wav" });
    }

    protected ISet<string> GetChangedFileNames(string fileName)
    {
        // Each entry replaces the extension, so "alert.ogg" yields "alert.mp3" and
        // "alert.wav".
        return new HashSet<string>(GetSupportedExtensions().Select(x => Path.ChangeExtension(fileName, x)));
    }
}
