/*
 * Base for sources that return sound bytes by name, giving subclasses a fixed set of default
 * extensions and a helper that maps a file name onto each of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract global::System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName
    {
        get;
    }

    /// <summary>
    /// Try pattern: returns whether the named sound was found and fills soundData with its bytes.
    /// </summary>
    public abstract bool TryToLoadSourceByName(string name, out byte[] soundData);

    protected global::System.Collections.Generic.ISet<string> GetDefaultExtensions()
    {
        // A new set is built on each call, so callers may change the result without affecting
        // later calls.
        return new global::System.Collections.Generic.HashSet<string>(new string[] {global::ResourceStrings.GetString(9295), global::ResourceStrings.GetString(14372)});
    }

    protected global::System.Collections.Generic.ISet<string> GetFileNameVariants(string fileName)
    {
        FileNameContext context = new FileNameContext();
        context.FileName = fileName;
        // Path.ChangeExtension replaces any existing extension, so "alarm.tmp" with extension "x"
        // gives "alarm.x". Results that come out the same collapse in the set.
        return new global::System.Collections.Generic.HashSet<string>(global::System.Linq.Enumerable.Select<string, string>(GetDefaultExtensions(), new global::System.Func<string, string>(context.ChangeFileExtension)));
    }

    private sealed class FileNameContext
    {

        public string FileName;

        public string ChangeFileExtension(string extension)
        {
            return global::System.IO.Path.ChangeExtension(FileName, extension);
        }
    }
}
