/*
 * Base for sound library sources, giving the file extensions a source accepts and the candidate
 * file names for a source name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] rawData);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] { ".wav", ".mp3" });
    }

    protected ISet<string> GetExtensionsFor(string sourceName)
    {
        // Path.ChangeExtension replaces any existing extension, so "beep.ogg" yields "beep.wav"
        // and "beep.mp3".
        return new HashSet<string>(GetSupportedExtensions().Select(x => Path.ChangeExtension(sourceName, x)));
    }
}
