/*
 * Base for sound sources that list sound names and load a named sound's bytes, with helpers that
 * give the accepted file extensions and the matching candidate paths for one file.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[]? data);

    [Pure]
    protected ISet<string> DefaultSourceNames()
    {
        return new HashSet<string>(new[] {".ogg", ".mp3"});
    }

    [Pure]
    protected ISet<string> GetSourceNamesWithExtension(string filePath)
    {
        // For sounds/ding.wav this yields sounds/ding.ogg and sounds/ding.mp3.
        return new HashSet<string>(DefaultSourceNames().Select(x => Path.ChangeExtension(filePath, x)));
    }
}
