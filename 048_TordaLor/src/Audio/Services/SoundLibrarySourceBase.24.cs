/*
 * Base for sound sources that load a sample by name; its helpers build candidate file paths by
 * swapping in .wav and .mp3 extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] sourceSample);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(new[] { ".wav", ".mp3" });
    }

    protected ISet<string> GetPathsWithExtension(string name)
    {
        // For example, "alert.ogg" gives "alert.wav" and "alert.mp3", and "alert" gains each
        // extension.
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(name, x)));
    }
}
