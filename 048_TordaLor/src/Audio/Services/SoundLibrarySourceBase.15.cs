/*
 * Base for sound library sources that load sound bytes by name and build candidate file names over
 * the wav and mp3 extensions.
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

    public abstract bool TryToLoadSourceByName(string name, out byte[] p1);

    protected ISet<string> GetDefaultNames()
    {
        return new HashSet<string>(new[] {"wav", "mp3"});
    }

    protected ISet<string> GetAlternateNames(string baseName)
    {
        // For baseName "alarm.ogg" this yields "alarm.wav" and "alarm.mp3"; a name without an
        // extension gains one.
        return new HashSet<string>(GetDefaultNames().Select(extension => Path.ChangeExtension(baseName, extension)));
    }
}
