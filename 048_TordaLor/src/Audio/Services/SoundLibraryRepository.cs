/*
 * Base for sound sources that load raw audio bytes by name, with helpers that give the supported
 * file extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibraryRepository : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] raw);

    protected ISet<string> GetSupportedFormats()
    {
        return new HashSet<string> {".wav", ".mp3"};
    }

    /// <summary>
    /// Builds one candidate file name per supported extension, so "bell" gives "bell.wav" and
    /// "bell.mp3".
    /// </summary>
    protected ISet<string> MakeFormatCombinations(string name)
    {
        return new HashSet<string>(GetSupportedFormats().Select(x => Path.ChangeExtension(name, x)));
    }
}
