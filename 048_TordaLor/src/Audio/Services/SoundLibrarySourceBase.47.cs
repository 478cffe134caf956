/*
 * Base for sound library sources, giving subclasses the supported audio extensions and the
 * candidate file paths for a relative sound path.
 */
using System.Collections.Generic;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] { ".wav", ".mp3" });
    }

    protected ISet<string> GetPossibleSoundPaths(string relativePath)
    {
        // Swaps the extension for each supported one, so "sounds/click.ogg" yields
        // "sounds/click.wav" and "sounds/click.mp3".
        return new HashSet<string>(GetSupportedExtensions().Select(x => System.IO.Path.ChangeExtension(relativePath, x)));
    }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] rawData);

    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }
}
