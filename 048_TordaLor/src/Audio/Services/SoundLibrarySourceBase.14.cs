/*
 * Base for sound library sources: subclasses list source names and load a source's bytes by name,
 * while the helpers give the supported extensions and a source's candidate file names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] resourceData);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] {".wav", ".mp3"});
    }

    protected ISet<string> GetCandidateFileNames(string sourceName)
    {
        // Any existing extension is replaced, so "bell" or "bell.ogg" both yield "bell.wav" and
        // "bell.mp3".
        return new HashSet<string>(GetSupportedExtensions().Select(x => Path.ChangeExtension(sourceName, x)));
    }
}
