/*
 * Abstract base for sound library sources that adds helpers for building candidate file names from
 * a fixed set of audio extensions, mp3 and wav.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject,
                                     ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] data);

    protected ISet<string> CreateSourceNameSet()
    {
        return new HashSet<string>(new[]
                                   {
                                       "mp3", "wav"
                                   });
    }


    protected ISet<string> GetSourceNamesWithExtension(string sourceName)
    {
        // Each extension replaces any existing one, so "bell" or "bell.ogg" both yield "bell.mp3"
        // and "bell.wav".
        return new HashSet<string>(CreateSourceNameSet().Select(x => Path.ChangeExtension(sourceName, x)));
    }
}
