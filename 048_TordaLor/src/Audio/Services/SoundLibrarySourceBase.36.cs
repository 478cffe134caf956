/*
 * Base for sound sources that fixes the default extensions to .wav and .mp3 and leaves names and
 * loading to subclasses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DynamicData.Binding;
using TordaLor.Audio.Models;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string> { ".wav", ".mp3" };
    }

    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string resourceName, out byte[] resource);

    protected ISet<string> GetChangedExtensions(string resourcePath)
    {
        // ChangeExtension replaces any extension, so "sounds/beep.ogg" yields "sounds/beep.wav"
        // and "sounds/beep.mp3".
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(resourcePath, x)));
    }
}
