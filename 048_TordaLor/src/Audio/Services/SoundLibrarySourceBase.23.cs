/*
 * Serves as a base for sound sources that load audio bytes by name, with helpers for the supported
 * extensions and the candidate file names.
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
    
    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] sourceBytes);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new [] { "wav", "mp3"});
    }
    
    protected ISet<string> GetAlternateFileNames(string requestedSource)
    {
        // For example, "alarm.ogg" yields "alarm.wav" and "alarm.mp3".
        return new HashSet<string>(GetSupportedExtensions().Select(ext => Path.ChangeExtension(requestedSource, ext)));
    }
}
