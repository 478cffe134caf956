/*
 * Base for sound sources that load a named sound as raw bytes. Subclasses supply the names and the
 * loading, and can build candidate file paths for the supported formats with the helpers here.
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

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] resourceData);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new string[2]
        {
            ".wav",
            ".ogg"
        });
    }

    protected ISet<string> GetPathsWithExtensions(string basePath)
    {
        // Path.ChangeExtension replaces any existing extension, so "sounds/ding.mp3" gives
        // "sounds/ding.wav" and "sounds/ding.ogg".
        return new HashSet<string>(from extension in GetSupportedExtensions()
            select Path.ChangeExtension(basePath, extension));
    }
}
