/*
 * Base for sound library sources that leaves listing and loading by name to subclasses, and gives
 * them helpers that derive candidate paths for a file with the opus or ogg extension.
 */
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class AudioSourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    protected System.Collections.Generic.ISet<string> GetDefaultFileNames()
    {
        return new System.Collections.Generic.HashSet<string>(new[]
        {
            "opus",
            "ogg",
        });
    }

    protected System.Collections.Generic.ISet<string> GetFileNameVariants(string filePath)
    {
        // For example, "sfx/beep.wav" gives the set {"sfx/beep.opus", "sfx/beep.ogg"}.
        return new System.Collections.Generic.HashSet<string>(GetDefaultFileNames().Select(x => Path.ChangeExtension(filePath, x)));
    }

    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }
    
    public abstract bool TryToLoadSourceByName(string name, out byte[] data);
}
