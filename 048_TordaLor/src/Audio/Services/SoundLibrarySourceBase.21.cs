/*
 * Base for sound library sources that load sound bytes by name, with helpers that build the set of
 * candidate file names under the supported audio extensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using DynamicData.Binding;
using NAudio.Wave;
using TordaLor.Audio.Models;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using System.IO;

namespace TordaLor.Audio.Services
{
    internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
    {
        public abstract ReadOnlyObservableCollection<string> SourceName { get; }

        public abstract bool TryToLoadSourceByName(string name, out byte[] soundStream);

        protected ISet<string> CreateDefaultNameSet()
        {
            return new HashSet<string> { "mp3", "wav" };
        }

        protected ISet<string> GetNamesWithAlternateExtensions(string fileName)
        {
            // Path.ChangeExtension replaces any existing extension or appends one, so "alert.ogg"
            // or "alert" both yield {"alert.mp3", "alert.wav"}.
            return new HashSet<string>(CreateDefaultNameSet().Select(x => Path.ChangeExtension(fileName, x)));
        }
    }
}
