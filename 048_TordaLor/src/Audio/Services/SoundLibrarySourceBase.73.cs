/*
 * Base for sound sources that load audio bytes by name, with helpers that turn a name into
 * candidate file names ending in wav or mp3.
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
    
    public abstract bool TryToLoadSourceByName(string name, out byte[] data);
    
    protected ISet<string> GetDefaultExtensions() => new HashSet<string>(new []{"wav", "mp3"});

    /// <summary>
    /// For example, "ding.ogg" yields {"ding.wav", "ding.mp3"}, and each call builds a new set.
    /// </summary>
    protected ISet<string> GetChangedExtensions(string name) => new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(name, x)));
}
