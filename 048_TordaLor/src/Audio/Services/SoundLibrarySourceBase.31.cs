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

    protected ISet<string> GetBaseNames()
    {
        return new HashSet<string>(new[]
        {
            ".wav",
            ".mp3"
        });
    }

    /// <summary>
    /// Replaces the extension of fileName with each base name, e.g. "a.ogg" becomes "a.wav" and
    /// "a.mp3"; the set drops duplicates.
    /// </summary>
    protected ISet<string> GetNamesWithExtension(string fileName)
    {
        return new HashSet<string>(GetBaseNames().Select(x => Path.ChangeExtension(fileName, x)));
    }
}
