/*
 * Base for sound library sources, giving subclasses the default extensions wav and mp3 and a
 * helper that turns a sound name into one candidate file name per extension.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase: DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string soundFilePath, out byte[] soundData);

    protected ISet<string> GetDefaultSourceNames() => new HashSet<string>(new [] {"wav", "mp3"});

    protected ISet<string> GetSourceNamesWithExtension(string soundName)
    {
        // ChangeExtension replaces any existing extension, so "beep" and "beep.ogg" both give
        // {"beep.wav", "beep.mp3"}.
        return new HashSet<string>(GetDefaultSourceNames().Select(ext => System.IO.Path.ChangeExtension(soundName, ext)));
    }
}
