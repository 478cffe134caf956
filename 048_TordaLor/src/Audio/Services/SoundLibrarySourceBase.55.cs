/*
 * Base for sound libraries that list source names and load a source's file bytes by name, with
 * helpers for the supported extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string name, out byte[] sourceFileContent);

    protected ISet<string> getSupportedExtensions()
    {
        return new HashSet<string>(new[] {
            ".wav",
            ".mp3",
        });
    }

    protected ISet<string> GetSupportedFileNames(string fileName)
    {
        // For example, "bell" or "bell.ogg" gives {"bell.wav", "bell.mp3"}, which are the
        // candidate file names to look up.
        return new HashSet<string>(getSupportedExtensions().Select(x => System.IO.Path.ChangeExtension(fileName, x)));
    }
}
