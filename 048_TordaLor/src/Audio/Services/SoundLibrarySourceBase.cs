/*
 * Base for sound library sources that expose source names and load a named source into bytes, with
 * helpers that build file-name candidates from two fixed extensions.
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
    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] resource);

    protected ISet<string> DefaultSourceNames()
    {
        return new HashSet<string>(new[] { global::Messages.GetString(16814), global::Messages.GetString(16793) });
    }

    protected ISet<string> GetNamesWithAlternateExtensions(string baseFileName)
    {
        // ChangeExtension replaces any existing extension of baseFileName, yielding up to two
        // names, and the set collapses duplicates.
        return new HashSet<string>(DefaultSourceNames().Select(extension => Path.ChangeExtension(baseFileName, extension)));
    }
}
