/*
 * Base for sound sources that list available names and load a named sound as bytes, with helpers
 * for the supported extensions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] resourceStream);

    protected ISet<string> GetDefaultSourceNames()
    {
        return new HashSet<string>(new[] { ".mp3", ".wav" });
    }

    protected ISet<string> GetSourceNamesWithExtension(string baseName)
    {
        // Replaces or adds the extension on baseName, so "alarm" or "alarm.ogg" gives "alarm.mp3"
        // and "alarm.wav".
        return new HashSet<string>(GetDefaultSourceNames().Select(x => Path.ChangeExtension(baseName, x)));
    }
}
