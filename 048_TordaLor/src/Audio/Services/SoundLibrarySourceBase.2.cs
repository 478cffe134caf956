/*
 * Base for sources that turn sound names into audio bytes, with helpers for the default .wav and
 * .mp3 extensions.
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
    
    
    protected ISet<string> GetDefaultSourceNames()
    {
        return new HashSet<string>(new [] {".wav", ".mp3"});
    }

    protected ISet<string> GetNamesWithExtension(string path)
    {
        // For example, "sounds/beep" yields "sounds/beep.wav" and "sounds/beep.mp3", and any
        // extension already on the path is replaced.
        return new HashSet<string>(GetDefaultSourceNames().Select(x => Path.ChangeExtension(path, x)));
    }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] audioContents);
}
