/*
 * Base for sound library sources that load a named sound as bytes and expose an observable list of
 * source names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] data);

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(new[] {"mp3", "wav"});
    }

    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    /// <summary>
    /// Maps one name to the same path with each default extension, so "bell" or "bell.ogg" gives
    /// "bell.mp3" and "bell.wav".
    /// </summary>
    protected ISet<string> GetExtensionVariants(string sourceName)
    {
        return new HashSet<string>(
            GetDefaultExtensions().Select(extension => Path.ChangeExtension(sourceName, extension)));
    }
}
