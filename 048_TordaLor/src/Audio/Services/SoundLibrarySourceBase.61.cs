/*
 * Base for sources that load sound bytes by name, giving subclasses the supported .wav and .mp3
 * extensions and the candidate file names built from them.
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
    
    public abstract bool TryToLoadSourceByName(string name, out byte[] data);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] { ".wav", ".mp3" });
    }

    protected ISet<string> GetAlternativeFileNames(string name)
    {
        // For example "beep" or "beep.ogg" yields "beep.wav" and "beep.mp3", since any existing
        // extension is replaced.
        return new HashSet<string>(GetSupportedExtensions().Select(x => Path.ChangeExtension(name, x)));
    }
}
