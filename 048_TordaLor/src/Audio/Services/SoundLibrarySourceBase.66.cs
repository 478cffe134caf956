/*
 * Abstract base for sound library sources; subclasses expose source names and load a source's
 * bytes by name, while the base builds candidate file names from a path and two bracketed
 * placeholder extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using DynamicData.Alias;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string> { "[default]", "[silence]" };
    }

    protected ISet<string> GetCandidateFileNames(string path)
    {
        // Path.ChangeExtension swaps the extension, so "a/b.wav" yields "a/b.[default]" and
        // "a/b.[silence]".
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(path, x)));
    }

    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] data);
}
