using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] raw);

    protected ISet<string> GetRelatedFileNames(string sourceName)
    {
        // Any existing extension is replaced, so "alert.ogg" gives "alert.wav" and "alert.mp3";
        // the set drops duplicate names.
        return GetCandidateExtensions().Select(x => Path.ChangeExtension(sourceName, x)).ToHashSet();
    }

    protected ISet<string> GetCandidateExtensions()
    {
        return new HashSet<string>
        {
            ".wav",
            ".mp3"
        };
    }
}
