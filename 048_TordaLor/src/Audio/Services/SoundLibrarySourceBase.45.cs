/*
 * Base for sound sources that return sound data by name, with helpers that produce candidate file
 * names using the default mp3 and wav extensions.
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

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] data);

    protected ISet<string> GetDefaultSourceNames()
    {
        return new HashSet<string>(new string[2] { "mp3", "wav" });
    }

    protected ISet<string> GetSourceNamesWithExtension(string sourceName)
    {
        // Path.ChangeExtension replaces an existing extension or appends one, so "bell" and
        // "bell.ogg" both give {"bell.mp3", "bell.wav"}.
        return new HashSet<string>(GetDefaultSourceNames().Select((string x) => Path.ChangeExtension(sourceName, x)));
    }
}
