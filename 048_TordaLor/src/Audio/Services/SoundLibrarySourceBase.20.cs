/*
 * Base for sound sources, giving subclasses the supported audio extensions and the candidate file
 * names for a path.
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

    protected ISet<string> GetExtensions()
    {
        return new HashSet<string>(new string[]
        {
            ".mp3",
            ".wav"
        });
    }

    protected ISet<string> GetCandidateFileNames(string filePath)
    {
        // Replaces any existing extension, so "sounds/ding.ogg" yields "sounds/ding.mp3" and
        // "sounds/ding.wav".
        return new HashSet<string>(GetExtensions().Select(x => Path.ChangeExtension(filePath, x)));
    }

    public abstract bool TryToLoadSourceByName(string name, out System.Byte[]? data);
}
