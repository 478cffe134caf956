/*
 * Base for sound sources, giving subclasses a fixed set of fallback wav paths and a way to rename
 * a file to the extensions those paths use.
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

    public abstract bool TryToLoadSourceByName(string name, out byte[] sound);

    protected ISet<string> GetFallbackFileNames()
    {
        return new HashSet<string>
        {
            @"Resources\Sounds\effects.wav",
            @"Resources\Sounds\effects01.wav",
        };
    }

    protected ISet<string> GetCompatibleFileNames(string filename)
    {
        // Both fallbacks end in ".wav", so "alert.mp3" gives the one-item set {"alert.wav"},
        // because the HashSet merges the duplicate.
        return new HashSet<string>(GetFallbackFileNames().Select(x => Path.ChangeExtension(filename, Path.GetExtension(x))));
    }
}
