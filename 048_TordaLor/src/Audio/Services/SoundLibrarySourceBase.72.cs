/*
 * Base for sound library sources that load sound data by name. Its helpers give the default
 * extensions and the set of names made by swapping a name's extension for each of them.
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

    protected ISet<string> GetDefaultSourceNames()
    {
        return new HashSet<string>(new[] { "wav", "ogg" });
    }

    protected ISet<string> ChangeAllExtensions(string name)
    {
        // For example, "alarm.mp3" gives the set "alarm.wav" and "alarm.ogg".
        return new HashSet<string>(GetDefaultSourceNames().Select(x => Path.ChangeExtension(name, x)));
    }
}
