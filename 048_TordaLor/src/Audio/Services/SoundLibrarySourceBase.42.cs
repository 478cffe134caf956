/*
 * Base for sound library sources that list source names and try to load a name's audio bytes,
 * giving subclasses the file names to probe.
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

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] wavData);

    protected ISet<string> GetCandidateExtensions()
    {
        return new HashSet<string>(new[] { ".wav", ".mp3" });
    }

    protected ISet<string> GetCandidateFileNames(string sourceName)
    {
        // ChangeExtension replaces any existing extension, so "bell.ogg" yields "bell.wav" and
        // "bell.mp3".
        return new HashSet<string>(GetCandidateExtensions().Select(x => Path.ChangeExtension(sourceName, x)));
    }
}
