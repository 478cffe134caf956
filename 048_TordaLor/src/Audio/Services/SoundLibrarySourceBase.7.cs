using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string name, out byte[] content);

    protected ISet<string> GetDefaultFileExtensions()
    {
        return new HashSet<string>
        {
            @".wav",
            @".mp3"
        };
    }
        
    protected ISet<string> GetAlternateFileNames(string name)
    {
        // Each entry replaces the extension of name. For example, "alert.wav" with ".mp3"
        // gives "alert.mp3". The set drops duplicate results.
        return new HashSet<string>(GetDefaultFileExtensions().Select(x => Path.ChangeExtension(name, x)));
    }
}
