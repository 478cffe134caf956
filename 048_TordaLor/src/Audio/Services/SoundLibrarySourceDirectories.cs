/*
 * Abstract base for sound sources whose names and loading come from derived classes, plus helpers
 * for file extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceDirectories : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string soundName, out byte[] payload);

    protected ISet<string> ListSupportedFileExtensions()
    {
        // A new set is built on each call, so callers may change it freely.
        return new HashSet<string> { @".mp3", @".wav", }; //more on https://docs.microsoft.com/en-us/windows/win32/medfound/supported-media-formats-in-media-foundation
    }

    protected ISet<string> ListFilePathAlternateFormats(string path)
    {
        // For "sounds/beep.ogg" this yields {"sounds/beep.mp3", "sounds/beep.wav"}, one path per
        // supported extension.
        return new HashSet<string>(ListSupportedFileExtensions().Select(x => Path.ChangeExtension(path, x)));
    }
}
