/*
 * Base for sound sources that load sound bytes by name, giving subclasses the default .mp3/.wav
 * extensions and candidate filenames built from them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services
{
    internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
    {
        public abstract System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName { get; }

        [NotNull]
        protected ISet<string> GetDefaultExtensions()
        {
            // A new set is built on each call.
            return new HashSet<string>(new[] { ".mp3", ".wav" });
        }
        
        protected ISet<string> ChangeExtensions([NotNull]string filename)
        {
            // Path.ChangeExtension replaces any existing extension, so "alarm.ogg" yields
            // {"alarm.mp3", "alarm.wav"}.
            return new HashSet<string>(GetDefaultExtensions().Select(extension => Path.ChangeExtension(filename, extension)));
        }

        public abstract bool TryToLoadSourceByName(string soundName, out byte[] data);
    }
}
