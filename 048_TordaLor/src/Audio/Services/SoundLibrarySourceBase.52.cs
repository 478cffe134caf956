/*
 * Base for sound library sources that list names and load bytes by name, with helpers for
 * supported extensions.
 */
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase
    : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] stream);

    protected System.Collections.Generic.ISet<string> GetSupportedExtensions()
    {
        return new System.Collections.Generic.HashSet<string>(new[] {FormatStrings.Get(23007), FormatStrings.Get(23000)});
    }

    protected System.Collections.Generic.ISet<string> GetSwappedExtensions(string filePath)
    {
        // ChangeExtension replaces the path's extension, so the result holds one candidate path
        // per supported extension.
        return new System.Collections.Generic.HashSet<string>(GetSupportedExtensions().Select(x => System.IO.Path.ChangeExtension(filePath, x)));
    }
}
