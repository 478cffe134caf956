/*
 * Base for sound sources that load a resource by name, with helpers that build candidate file
 * names for each supported audio extension.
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

    public abstract bool TryToLoadSourceByName(string name, out byte[] resource);

    protected ISet<string> GetReservedNames()
    {
        return new HashSet<string> { "*.wav", "*.mp3" };
    }

    protected ISet<string> GetNamesWithExtension(string name)
    {
        // Trimming the wildcard leaves ".wav" and ".mp3", so "beep" or "beep.txt" gives "beep.wav"
        // and "beep.mp3".
        return new HashSet<string>(GetReservedNames().Select(extension => Path.ChangeExtension(name, extension.TrimStart('*'))));
    }
}
