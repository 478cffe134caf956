/*
 * A base for sound library sources that load sound bytes by name; subclasses supply the source
 * names and the loading.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    protected ISet<string> GetDefaultExtensions() =>
        new HashSet<string> {
            ".mp3",
            ".wav",
        };
    

    /// <summary>
    /// Each call returns a new set with one path per default extension, so "bell.ogg" gives
    /// "bell.mp3" and "bell.wav".
    /// </summary>
    protected ISet<string> GetExtensionVariants(string fileName) =>
        new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(fileName, x)));

    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] data);
}
