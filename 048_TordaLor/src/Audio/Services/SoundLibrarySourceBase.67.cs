/*
 * Base for sound sources that load a sound's bytes by name and publish the available names, both
 * left to subclasses. It also builds the file names to try for a sound, using the .mp3 and .wav
 * extensions.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using TordaLor.Scaffolding;
using Stream = System.IO.Stream;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract bool TryToLoadSourceByName(string name, out byte[] content);

    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    protected ISet<string> GetDefaultExtensions()
    {
        return new HashSet<string>(new[] {".mp3", ".wav"});
    }

    protected ISet<string> GetExtensionVariants(string name)
    {
        // Path.ChangeExtension adds or replaces the extension, so "bell" and "bell.ogg" both give
        // {"bell.mp3", "bell.wav"}.
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(name, x)));
    }
}
