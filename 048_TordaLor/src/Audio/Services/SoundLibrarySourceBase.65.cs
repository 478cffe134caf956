/*
 * Base for sound sources that load audio bytes by name, with helpers that list the file names to
 * try, one for each supported extension.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] result);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] { StringTable.GetString(33394), StringTable.GetString(33399) });
    }

    /// <summary>
    /// Path.ChangeExtension replaces any extension fileName already has, so names with or without
    /// an extension give the same candidates, and the set drops duplicates.
    /// </summary>
    protected ISet<string> GetCandidateFileNames(string fileName)
    {
        return new HashSet<string>(GetSupportedExtensions().Select(extension => Path.ChangeExtension(fileName, extension)));
    }
}
