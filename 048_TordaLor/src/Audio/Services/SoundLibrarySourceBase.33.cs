/*
 * Base for sound library sources: subclasses list source names and load a named source as raw
 * bytes, while helpers build candidate file names by swapping in each default extension.
 */
using System.Buffers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Kernel;
using Microsoft.Win32;
using NAudio.Wave;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Audio.Services;

internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
{
    public abstract ReadOnlyObservableCollection<string> SourceName { get; }
    public abstract bool TryToLoadSourceByName(string SourceName, out byte[] audioData);

    protected ISet<string> DefaultExtensions()
    {
        return new HashSet<string>(new[] {"wav", "mp3"});
    }

    /// <summary>
    /// For example, "alert.ogg" yields "alert.wav" and "alert.mp3"; the set drops duplicates.
    /// </summary>
    protected ISet<string> GetCandidateFileNames(string input)
    {
        return new HashSet<string>(
            DefaultExtensions().Select(x => Path.ChangeExtension(input, x))
        );
    }
}
