/*
 * Base for sound sources: it supplies the fixed extensions .ogg and .wav and turns one name into
 * candidate file names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] content);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(new[] {".ogg", ".wav"});
    }

    protected ISet<string> GetAlternativeFileNames(string name)
    {
        // For example, "alert.mp3" yields "alert.ogg" and "alert.wav".
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(name, x)));
    }
}
