/*
 * Base for sound library sources that gives every subclass the same file extensions to try;
 * subclasses supply the list of names and the loading.
 */
using System.Collections.Generic;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    protected ISet<string> GetDefaultSourceNames()
    {
        return new HashSet<string>(new []{".wav", ".mp3"});
    }
    
    protected ISet<string> GetSourceNamesWithExtension(string baseFilename)
    {
        // For "ding" this yields "ding.wav" and "ding.mp3"; an existing extension is replaced, so
        // "ding.ogg" yields the same two names.
        return new HashSet<string>(GetDefaultSourceNames().Select(x => System.IO.Path.ChangeExtension(baseFilename, x)));
    }
    
    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }
    
    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] cachedSource);
}
