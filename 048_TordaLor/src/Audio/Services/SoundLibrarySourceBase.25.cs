/*
 * Base for sound library sources: subclasses list source names and load a source's bytes by name,
 * while the helpers give the reserved extensions and a path's variants with each of them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string soundSourceName, out byte[] soundSameContent);

    protected ISet<string> GetReservedNames()
    {
        return new HashSet<string>(new[] {"wav", "mp3"});
    }

    protected ISet<string> GetNamesWithExtension(string originalPath)
    {
        // For example, "a/b.ogg" gives "a/b.wav" and "a/b.mp3".
        return new HashSet<string>(GetReservedNames().Select(x => Path.ChangeExtension(originalPath, x)));
    }
}
