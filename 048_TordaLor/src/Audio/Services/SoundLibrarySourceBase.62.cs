/*
 * Base for sound library sources, giving each one the set of candidate file names for a resource,
 * one per default extension.
 */
using TordaLor.Scaffolding;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string resourceName, out byte[] bytes);

    protected ISet<string> GetDefaultSourceNames()
    {
        return new HashSet<string> { "wav", "mp3" };
    }

    protected ISet<string> GetSourceNamesWithExtension(string resourceName)
    {
        // For "alarm.ogg" this yields "alarm.wav" and "alarm.mp3"; a name with no extension has
        // one appended.
        return new HashSet<string>(GetDefaultSourceNames().Select(x => Path.ChangeExtension(resourceName, x)));
    }
}
