/*
 * Base for sources that return a sound's bytes by name, giving subclasses the supported extensions
 * and the candidate file names for a base name.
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
    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] rez);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] {"wav", "mp3"});
    }

    protected ISet<string> GetNamesWithExtensions(string baseName)
    {
        // Any existing extension is replaced, so "alert" or "alert.ogg" both yield "alert.wav" and
        // "alert.mp3".
        return new HashSet<string>(GetSupportedExtensions().Select(extension => Path.ChangeExtension(baseName, extension)));
    }
}
