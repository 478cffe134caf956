/*
 * Base for sound library sources: subclasses supply the name list and loader, and can ask for a
 * path's wav and mp3 variants.
 */
using System.Collections.ObjectModel;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string sourcePath, out byte[] data);

    protected ISet<string> GetAlternateExtensions()
    {
        return new HashSet<string>(new[] { "wav", "mp3" });
    }

    protected ISet<string> GetAlternatePaths(string sourcePath)
    {
        // For example, sounds/ding.ogg yields sounds/ding.wav and sounds/ding.mp3.
        return new HashSet<string>(GetAlternateExtensions()
            .Select(x => Path.ChangeExtension(sourcePath, x)));
    }
}
