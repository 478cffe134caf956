/*
 * Base for sound sources that return a sound's bytes by name, with helpers for the supported .wav
 * and .ogg extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TordaLor.Scaffolding;
using System.Linq;
using TordaLor.Logging;
using JetBrains.Annotations;
using System.IO;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    [NotNull]
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string soundName, out byte[] bytes);

    [NotNull]
    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string> { ".wav", ".ogg" };
    }

    protected ISet<string> GetChangedExtensions([NotNull] string path)
    {
        // For example, "sounds/ding.mp3" gives "sounds/ding.wav" and "sounds/ding.ogg", the
        // candidate file paths for one sound.
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(path, x)));
    }
}
