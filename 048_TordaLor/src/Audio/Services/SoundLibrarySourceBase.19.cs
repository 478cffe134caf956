/*
 * Base for sound sources that turn a sound name into raw bytes. Subclasses supply the names and
 * the loading, and helpers build the candidate file names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    
    public abstract bool TryToLoadSourceByName(string soundName, out byte[] data);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(new[] {"mp3", "wav"});
    }

    protected ISet<string> GetFileNamesWithAlternateExtensions(string sourceFilename)
    {
        // Path.ChangeExtension replaces any extension or appends one, so "alarm.ogg" gives
        // "alarm.mp3" and "alarm.wav", and "alarm" gives the same two.
        return new HashSet<string>(GetDefaultExtensions().Select(x => System.IO.Path.ChangeExtension(sourceFilename, x)));
    }
}
