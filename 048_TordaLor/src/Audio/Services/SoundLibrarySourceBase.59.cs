/*
 * Base for sound library sources. Derived classes supply the source names and load the data. The
 * helpers give the candidate file names to try for a base name.
 */
using System.Collections.ObjectModel;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] resourceData);

    protected ISet<string> GetCandidateExtensions()
    {
        return new HashSet<string> {"mp3", "wav"};
    }

    protected ISet<string> GetCandidateFileNames(string baseName)
    {
        // "alert" yields "alert.mp3" and "alert.wav"; an existing extension, as in "alert.ogg", is
        // replaced.
        return new HashSet<string>(GetCandidateExtensions().Select(extension => Path.ChangeExtension(baseName, extension)));
    }
}
