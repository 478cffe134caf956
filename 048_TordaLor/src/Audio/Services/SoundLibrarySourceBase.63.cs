/*
 * Shared base for sound library sources: subclasses expose source names and load a source's bytes
 * by name, and the helpers here give the default extensions (.mp3 and .wav) and candidate file
 * paths.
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

    public abstract bool TryToLoadSourceByName(string name, out byte[] content);

    protected ISet<string> GetDefaultFileExtensions()
    {
        return new HashSet<string>(new[] { ".mp3", ".wav" });
    }

    protected ISet<string> GetAlternateFileNames(string path)
    {
        // Swaps the extension for each default one, or appends it if there is none, e.g.
        // "sounds/alert.ogg" gives "sounds/alert.mp3" and "sounds/alert.wav".
        return new HashSet<string>(GetDefaultFileExtensions().Select(x => Path.ChangeExtension(path, x)));
    }
}
