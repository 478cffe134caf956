/*
 * Base for sound library sources, whose subclasses list source names and load a source's bytes by
 * name. Helpers build candidate file names from the fixed extensions "common" and "culture".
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

    protected ISet<string> GetDefaultNames()
    {
        return new HashSet<string> {"common", "culture"};
    }

    protected ISet<string> GetNamesWithExtension(string name)
    {
        // For "bell.wav" this gives {"bell.common", "bell.culture"}, and a name without an
        // extension gets one appended.
        return new HashSet<string>(GetDefaultNames().Select(x => Path.ChangeExtension(name, x)));
    }
}
