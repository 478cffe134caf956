/*
 * Base for sound library sources that gives subclasses the supported extensions, .mp3 and .wav,
 * and a helper that builds one candidate file name per extension from a base name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract bool TryToLoadSourceByName(string soundName, out byte[] data);

    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }

    protected ISet<string> GetSupportedExtensions()
    {
        // A new set is built on every call, so a caller may change it without affecting other
        // callers.
        return new HashSet<string>(new[] {".mp3", ".wav"});
    }

    protected ISet<string> GetFileNameVariants(string baseName)
    {
        // ChangeExtension replaces any existing extension, so "alert.wav" yields "alert.mp3" and
        // "alert.wav".
        return new HashSet<string>(GetSupportedExtensions().Select(x => Path.ChangeExtension(baseName, x)));
    }
}
