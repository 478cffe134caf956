/*
 * Shared base for sound library sources, giving subclasses a fixed set of two file extensions and
 * a helper that turns one source path into its candidate file names.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] resource);

    protected System.Collections.Generic.ISet<string> CreateDefaultSourceNames()
    {
        return new System.Collections.Generic.HashSet<string>(new[] {".wav.npeeromet", ".wav.npemoret"});
    }

    protected System.Collections.Generic.ISet<string> GetSourceNamesWithExtension(string sourcePath)
    {
        // Path.ChangeExtension swaps only the last extension, so "sounds/alert.mp3" yields
        // "sounds/alert" with each of the two default extensions appended; the set drops any
        // duplicates.
        return new System.Collections.Generic.HashSet<string>(CreateDefaultSourceNames().Select(extension => Path.ChangeExtension(sourcePath, extension)));
    }
}
