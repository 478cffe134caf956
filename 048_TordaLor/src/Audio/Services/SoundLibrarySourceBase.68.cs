/*
 * Base for sound sources that load audio bytes by name, with helpers that build candidate file
 * names using the .mp3 and .wav extensions.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{

    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(
        string name,
        out byte[] data);

    protected ISet<string> BuildFallbackNamesSet()
    {
        return new HashSet<string>(new[]
        {
            ".mp3",
            ".wav"
        });
    }

    /// <summary>
    /// Path.ChangeExtension replaces any existing extension, so "beep" and "beep.ogg" both give
    /// {"beep.mp3", "beep.wav"}.
    /// </summary>
    protected ISet<string> BuildFallbackNamesSet(string name )
    {
        return new HashSet<string>(
            BuildFallbackNamesSet().Select(ext => Path.ChangeExtension(name, ext))
        );
    }
}
