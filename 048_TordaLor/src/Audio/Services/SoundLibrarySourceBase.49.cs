/*
 * Base class for sound library sources. It gives helpers that build candidate file names for a
 * sound by swapping its extension for each supported one.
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

    public abstract bool TryToLoadSourceByName(string name, out byte[] fileContents);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(
            new[]
            {
                ".mp3",
                ".wav"
            });
    }

    protected ISet<string> GetFileNameVariants(string soundFileName)
    {
        // For example, "click.ogg" gives {"click.mp3", "click.wav"}, and a name with no extension,
        // such as "click", gets each extension appended.
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(soundFileName, x)));
    }
}
