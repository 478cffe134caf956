/*
 * Base for sound library sources that gives derived classes the candidate file names for a source:
 * its name with each supported audio extension in turn.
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

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] content);

    protected ISet<string> GetDefaultNames()
    {
        return new HashSet<string> { @".mp3", @".wav" };
    }

    protected ISet<string> GetAlternateFileNames(string sourceName)
    {
        // For example, "alarm.ogg" yields "alarm.mp3" and "alarm.wav".
        return new HashSet<string>(GetDefaultNames().Select(x => Path.ChangeExtension(sourceName, x)));
    }
}
