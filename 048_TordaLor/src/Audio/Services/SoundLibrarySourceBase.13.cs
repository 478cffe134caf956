/*
 * Builds candidate file names for a sound by swapping in each supported extension, ogg and wav,
 * and leaves loading to subclasses.
 */
using System.Collections.Generic;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[]{"ogg", "wav"});
    }

    /// <summary>
    /// For "sounds/beep.mp3" this yields "sounds/beep.ogg" and "sounds/beep.wav", and a name
    /// without an extension gets each one appended.
    /// </summary>
    protected ISet<string> GetFileNamesWithExtensions(string qualifiedFileName)
    {
        return new HashSet<string>(GetSupportedExtensions()
            .Select(x => System.IO.Path.ChangeExtension(qualifiedFileName, x)));
    }

    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }
    
    public abstract bool TryToLoadSourceByName(string name, out byte[] data);
}
