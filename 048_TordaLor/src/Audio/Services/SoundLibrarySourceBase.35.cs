/*
 * Base for named sound sources that load a sound as bytes. Its helpers list the supported
 * extensions and turn a name into one candidate file name per extension.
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

    public abstract bool TryToLoadSourceByName(string name, out byte[] resource);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] {".wav", ".mp3"});
    }

    protected ISet<string> GetCandidateFileNames(string name)
    {
        // Path.ChangeExtension replaces any existing extension, so "click" and "click.ogg" both
        // give {"click.wav", "click.mp3"}.
        return new HashSet<string>(GetSupportedExtensions().Select(x => Path.ChangeExtension(name, x)));
    }
}
