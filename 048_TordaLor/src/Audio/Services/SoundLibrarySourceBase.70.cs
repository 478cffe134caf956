/*
 * Base class for sound library sources. Subclasses supply the source names and load data by name,
 * and this class adds helpers that build candidate file names for the supported extensions.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Audio.Models;
using TordaLor.Bindings;
using TordaLor.Scaffolding;
using TordaLor.StringResources;
using ReactiveUI;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] data);

    /// <summary>
    /// A new set is built on each call, so a caller can change it without affecting later calls.
    /// </summary>
    protected ISet<string> GetDefaultFileNames() => new HashSet<string>(new []{".wav", ".mp3"});

    /// <summary>
    /// Path.ChangeExtension replaces any existing extension, so both "alarm" and "alarm.ogg" yield
    /// {"alarm.wav", "alarm.mp3"}.
    /// </summary>
    protected ISet<string> GetFileNamesWithExtension(string sourceName) => new HashSet<string>(GetDefaultFileNames().Select(x => Path.ChangeExtension(sourceName, x))); 
}
