/*
 * Base for sound sources whose helpers turn a sound name into the file names to try, one for each
 * supported extension.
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

    public abstract bool TryToLoadSourceByName(string soundName, out byte[] sound);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] {"", "sound"});
    }

    protected ISet<string> GetExtensionsForBaseName(string soundName)
    {
        // Example: "beep.wav" with extension "sound" becomes "beep.sound"; the set drops duplicate
        // names.
        return new HashSet<string>(GetSupportedExtensions().Select(x => Path.ChangeExtension(soundName, x)));
    }
}
