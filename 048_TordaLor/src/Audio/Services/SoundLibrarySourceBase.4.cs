/*
 * Serves as the base for sound library sources. Subclasses supply an observable list of source
 * names and load raw bytes by name, and helpers build a fixed pair of default names and map a base
 * file name onto each of them as an extension.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : TordaLor.Scaffolding.DisposableReactiveObject, ISoundLibrarySource
{
    public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName
    {
        get;
    }
    /// <summary>
    /// Returns whether a source was found, with its bytes passed back through resourceData.
    /// </summary>
    public abstract bool TryToLoadSourceByName(string name, out byte[] resourceData);
    protected System.Collections.Generic.ISet<string> GetDefaultSourceNames()
    {
        // Held in a set, so if both table entries were equal only one would remain.
        return new System.Collections.Generic.HashSet<string>((System.Collections.Generic.IEnumerable<string>)new string[]{global::LocalizedStrings.tubmyutril(12543), global::LocalizedStrings.tubmyutril(12534)});
    }
    protected System.Collections.Generic.ISet<string> GetSourceNamesWithExtension(string baseFileName)
    {
        SoundLibrarySourceBase.ExtensionMapper mapper;
        mapper = new SoundLibrarySourceBase.ExtensionMapper();
        mapper.BaseFileName = baseFileName;
        // Each default entry is treated as an extension, so a base of "chime.old" with an entry
        // "x" gives "chime.x", and a base with no extension simply gains one.
        return new System.Collections.Generic.HashSet<string>(System.Linq.Enumerable.Select<string, string>((System.Collections.Generic.IEnumerable<string>)GetDefaultSourceNames(), new System.Func<string, string>(mapper.ReplaceExtension)));
    }
    protected SoundLibrarySourceBase()
    {
    }
    private sealed class ExtensionMapper
    {
        public string BaseFileName;
        public ExtensionMapper()
        {
        }
        internal string ReplaceExtension(string extension)
        {
            // Path.ChangeExtension returns null for a null BaseFileName, so the resulting set
            // would then hold a single null.
            return System.IO.Path.ChangeExtension(BaseFileName, extension);
        }
    }
}
