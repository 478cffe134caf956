/*
 * Base for sound library sources: subclasses publish source names and load bytes by name. Helpers
 * build candidate file names from up to two resource-defined extensions.
 */
using NAudio.Wave;
using TordaLor.Scaffolding;
using PropertyBinder;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.IO;
using System.IO.Compression;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    protected ISet<string> GetDefaultNames()
    {
        return new HashSet<string>(new[] { StringResources.GetString(9499), StringResources.GetString(11288) });
    }

    protected ISet<string> GetNamesWithExtension(string name)
    {
        // Swaps name's extension for each default one with Path.ChangeExtension; the set drops any
        // duplicate results.
        return new HashSet<string>(GetDefaultNames().Select(extension => Path.ChangeExtension(name, extension)));
    }

    public abstract ReadOnlyObservableCollection<string> SourceName { get; }

    public abstract bool TryToLoadSourceByName(string name, out byte[] resourceData);
}
