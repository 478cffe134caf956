using System.Collections.ObjectModel;

namespace TordaLor.Audio.Services;

/// <summary>
/// A set of named sounds: SourceName lists what it holds, TryToLoadSourceByName reads one.
/// </summary>
public interface ISoundLibrarySource
{
    ReadOnlyObservableCollection<string> SourceName { get; }

    bool TryToLoadSourceByName(string name, out byte[] resourceData);
}

/// <summary>
/// A sound library whose sounds are resources embedded in the assembly.
/// </summary>
public interface IEmbeddedSoundLibrarySource : ISoundLibrarySource
{
}
