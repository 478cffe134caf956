/*
 * Sound sources get their file names from here, which list the supported audio extensions.
 */
using System.Collections.ObjectModel;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] data);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[]
        {
            ".ogg",
            ".wav",
        });
    }

    /// <summary>
    /// For "bell.mp3" this yields "bell.ogg" and "bell.wav", and a name without an extension gets
    /// each extension appended.
    /// </summary>
    protected ISet<string> GetAlternateFileNames(string sourceName)
    {
        return new HashSet<string>(GetSupportedExtensions()
            .Select(ext => Path.ChangeExtension(sourceName, ext)));
    }
}
