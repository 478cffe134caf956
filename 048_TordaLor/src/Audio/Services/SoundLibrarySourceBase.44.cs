/*
 * Base for sound library sources: subclasses supply the source names and the loading. The base
 * provides the default audio extensions and expands a file path into one candidate path per
 * extension.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] resourceData);

    /// <summary>
    /// A new set is built on every call, so callers may change it without affecting other calls.
    /// </summary>
    protected System.Collections.Generic.ISet<string> GetDefaultExtensions()
    {
        return new System.Collections.Generic.HashSet<string>(new[]
        {
            ".wav",
            ".aiff",
        });
    }

    /// <summary>
    /// Path.ChangeExtension replaces an existing extension or appends one, so "sounds/beep.mp3"
    /// gives {"sounds/beep.wav", "sounds/beep.aiff"}.
    /// </summary>
    protected System.Collections.Generic.ISet<string> GetExtensionVariants(string filePath)
    {
        SoundLibrarySourceBase.ExtensionContext context = new SoundLibrarySourceBase.ExtensionContext();
        context.FilePath = filePath;
        return new System.Collections.Generic.HashSet<string>(System.Linq.Enumerable.Select(GetDefaultExtensions(), new System.Func<string, string>(context.WithExtension)));
    }

    private sealed class ExtensionContext
    {
        public string FilePath;
        internal string WithExtension(string extension) => System.IO.Path.ChangeExtension(FilePath, extension);
    }
}
