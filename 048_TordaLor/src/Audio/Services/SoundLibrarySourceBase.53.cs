/*
 * Base for sound library sources: subclasses supply the source names and loading a source's bytes
 * by name, while shared helpers build the set of supported extensions and the sibling file names
 * that use them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Newtonsoft.Json;
using TordaLor.Bindings;
using TordaLor.Common;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.UI;
using PropertyBinder;
using ReactiveUI;
using Unity;
using Binder = PropertyBinder.Binder;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] bytes);

    protected ISet<string> GetDefaultExtensions()
    {
        // A new set is built on each call, so a caller can change it without affecting other
        // callers.
        return new HashSet<string>(new[] { "wav", "mp3" });
    }

    protected ISet<string> GetFileNamesWithAlternateExtensions(string sourcePath)
    {
        var extensions = GetDefaultExtensions();
        // For example, "sounds/ding.ogg" gives {"sounds/ding.wav", "sounds/ding.mp3"}; a path with
        // no extension gets each one added.
        return new HashSet<string>(extensions.Select(extension => Path.ChangeExtension(sourcePath, extension)));
    }
}
