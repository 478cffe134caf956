/*
 * Base class for sound library sources: subclasses list source names and load one by name as raw
 * bytes. It also offers the default extensions (.wav, .mp3) and a helper that maps one path onto
 * each of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string name, out byte[] resourceData);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(
            new[]
            {
                ".wav",
                ".mp3"
            });
    }

    /// <summary>
    /// Returns paths rather than extensions, e.g. "sounds/ding.ogg" gives {"sounds/ding.wav",
    /// "sounds/ding.mp3"}.
    /// </summary>
    protected ISet<string> GetChangedExtensions(string path)
    {
        var mapper = new SoundLibrarySourceBase.ExtensionMapper();
        mapper.Path = path;
        return new HashSet<string>(GetDefaultExtensions().Select(new Func<string, string>(mapper.ReplaceExtension)));
    }
    /// <summary>
    /// Holds the path so Select can apply Path.ChangeExtension to each extension.
    /// </summary>
    private sealed class ExtensionMapper
    {
        public string Path;
        public ExtensionMapper()
        {
        }

        internal string ReplaceExtension(string extension)
        {
            return System.IO.Path.ChangeExtension(Path, extension);
        }
    }
}
