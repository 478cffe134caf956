/*
 * Base for sound sources that list their names and load a sound's bytes by name, with helpers for
 * the two file extensions sources accept.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string sourceName, out byte[] resourceData);

    protected ISet<string> GetSupportedExtensions()
    {
        return new HashSet<string>(new[] { global::StringTable.GetString(32869), global::StringTable.GetString(32839) });
    }

    protected ISet<string> GetExtensionsFor(string filePath)
    {
        // Replaces the path's extension with each supported one, giving one candidate path per
        // extension; the set drops any duplicates.
        return new HashSet<string>(GetSupportedExtensions().Select((extension) => Path.ChangeExtension(filePath, extension)));
    }
}
