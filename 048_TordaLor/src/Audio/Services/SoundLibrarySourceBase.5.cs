/*
 * Base class for sources that load audio bytes by name. Derived classes supply the list of names
 * and the loading itself, and the helpers build the file paths to try for each supported
 * extension.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using System.IO;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] audioData);
        
    protected ISet<string> GetDefaultExtensions()
    {
        // A new set is built on each call, so callers can change it without side effects.
        return new HashSet<string>
        {
            ".mp3",
            ".wav",
        };
    }
        
    protected ISet<string> GetCandidateFileNames(string filePath)
    {
        // For example, "sounds/alert.ogg" gives "sounds/alert.mp3" and "sounds/alert.wav".
        return new HashSet<string>(GetDefaultExtensions().Select(x => Path.ChangeExtension(filePath, x)));
    }
}
