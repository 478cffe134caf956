/*
 * Base for sound sources that list names and load sound bytes, with helpers for the .wav and .mp3
 * extensions they accept.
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
    public abstract bool TryToLoadSourceByName(string name, out byte[] bytes);

    protected ISet<string> GetSupportedExtensions()
    {
        var extensions = new[] {".wav", ".mp3"};

        var result = new HashSet<string>(extensions);

        return result;
    }

    protected ISet<string> GetExtensionVariants(string fileName)
    {
        // Swaps or appends the extension, e.g. "bell.ogg" gives "bell.wav" and "bell.mp3".
        return new HashSet<string>(GetSupportedExtensions().Select(ext => Path.ChangeExtension(fileName, ext)));
    }
}
