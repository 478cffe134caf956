/*
 * Base class for sound library sources, which supplies the supported ".wav" and ".mp3" extensions
 * and builds the candidate file names for a sound.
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

    public abstract bool TryToLoadSourceByName(string itemName, out byte[] data);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[]
        {
            ".wav",
            ".mp3"
        });
    }

    /// <summary>
    /// For example, "alarm" gives {"alarm.wav", "alarm.mp3"}, and since an existing extension is
    /// replaced, "alarm.ogg" gives the same set.
    /// </summary>
    protected ISet<string> GetFileNamesWithExtensions(string baseName)
    {
        return new HashSet<string>(GetSupportedExtensions()
            .Select(x => Path.ChangeExtension(baseName, x)));
    }
}
