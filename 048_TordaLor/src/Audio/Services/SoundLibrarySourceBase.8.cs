/*
 * Shared base for sound library sources, listing the audio file extensions they accept and
 * building candidate file names with those extensions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services
{
    internal abstract class SoundLibrarySourceBase : DisposableReactiveObject, ISoundLibrarySource
    {
        public abstract ReadOnlyObservableCollection<string> SourceName { get; }
        public abstract bool TryToLoadSourceByName(string name, out byte[] buffer);

        protected ISet<string> GetSupportedExtensions()
        {
            return new HashSet<string>
            {
                ".ogg",
                ".wav"
            };
        }
        
        /// <summary>
        /// For example, "intro.mp3" yields "intro.ogg" and "intro.wav", and a name with no
        /// extension gets each extension appended.
        /// </summary>
        protected ISet<string> GetExtensionVariants(string name)
        {
            return new HashSet<string>(GetSupportedExtensions().Select(ext => Path.ChangeExtension(name, ext)));
        }
    }
}
