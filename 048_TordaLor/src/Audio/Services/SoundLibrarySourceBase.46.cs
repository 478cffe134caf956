/*
 * Base for sound library sources: subclasses supply the source names and the byte loading, and
 * this class gives helpers for trying a file name with the default audio extensions.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] resourceData);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(new string[2] { "wav", "mp3" });
    }

    /// <summary>
    /// Returns the file name with each default extension in place of its own, for example
    /// "alarm.ogg" becomes "alarm.wav" and "alarm.mp3".
    /// </summary>
    protected ISet<string> GetChangedExtensions(string fileName)
    {
        return new HashSet<string>(from x in GetDefaultExtensions()
                                   select Path.ChangeExtension(fileName, x));
    }
}
