/*
 * Defines the base for sound sources that load audio bytes by location or name, with helpers that
 * build the candidate file names to try.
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

    public abstract bool TryToLoadSourceByName(string locationOrName, out byte[] wavBytes);

    protected ISet<string> CreateDefaultNameSet()
    {
        return new HashSet<string>(new [] { "wav", "mp3" });
    }
    
    protected ISet<string> CreateNameSetWithExtension(string locationOrName)
    {
        // Replaces any existing extension, so "alert" or "alert.ogg" yields "alert.wav" and
        // "alert.mp3".
        return new HashSet<string>(CreateDefaultNameSet().Select(x => Path.ChangeExtension(locationOrName, x)));
    }
}
