/*
 * Serves notification sounds that are embedded in the executing assembly as manifest resources: it
 * lists their short names and returns their raw bytes. The constructor keeps only .wav and .mp3
 * resources and publishes their short names as a read-only observable list. A load by name first
 * checks a byte cache that ignores case. On a miss it locks that cache, matches the name against
 * candidates qualified by this type's namespace, reads the whole resource stream and stores the
 * bytes. The cache is shared by all callers, and nothing here ever removes an entry.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private readonly ReadOnlyObservableCollection<string> sourceName;
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Keys ignore case, so "beep" and "Beep" share one entry. Callers receive the cached array
    /// itself, not a copy.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> soundsCache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Read once for the type and shared by the constructor's listing and by every lookup scan.
    /// </summary>
    private static readonly string[] ResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Running resources:\n{ResourceNames.DumpToString()}");
        }
        
        var baseNamespace = GetType().Namespace;
        ISet<string> supportedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {@".wav", @".mp3"};
        // The short name drops the namespace prefix and the extension. For example,
        // "TordaLor.Resources.Notifications.Beep.wav" becomes "Beep". Only the extension is
        // checked, so resources outside the namespace keep their other prefix.
        var sourceName = ResourceNames
                         .Select(x => new
                                      {
                                          ResourceName = x,
                                          ShortName = System.IO.Path.GetFileNameWithoutExtension(x.Replace(baseNamespace + ".", string.Empty))
                                      }).Where(x => supportedExtensions.Any(e => string.Equals(e, System.IO.Path.GetExtension(x.ResourceName), StringComparison.OrdinalIgnoreCase))).Select(x => x.ShortName).ToArray();

        // Callers can observe this list but cannot edit it, and nothing in this class changes the
        // inner collection after construction.
        this.sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceName));
        
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Prepared embedded sound library source from namespace {baseNamespace}: {sourceName.DumpToString()}");
        }
    }
    
    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] result)
    {
        var loaded = false;
        Log.Debug($"Loading sound with name {name}, cache size: {soundsCache.Count}");
        // Fast path without the lock, since reads from a ConcurrentDictionary are thread-safe. A
        // miss falls through to the locked load.
        if (soundsCache.TryGetValue(name, out result))
        {
            Log.Debug($"Using cached value of {name}");
            return true;
        }
        Log.Debug($"Sound {name} not found in the cache, loading it");
        // The lock lets only one load run at a time. There is no second cache check inside it, so
        // two threads that both miss on the same name each load it, and the later write replaces
        // the earlier one.
        lock (soundsCache)
        {
            // A failed load is not cached, so each later request for that name scans the resources
            // again and logs another warning.
            if (!TryToLoadInternal(name, out result) || result == null)
            {
                Log.Warn($"Failed to load sound with name {name}");
                return false;
            }
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Caching the result of {name}");
            }
            soundsCache[name] = result;
            loaded = true;
        }

        return loaded;
    }

    private bool TryToLoadInternal(string name, out byte[] result)
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        string[] allAvailableExtensions = {@".wav", @".mp3"};
        // Candidates are built only from this type's namespace. For example, "Beep" gives
        // "TordaLor.Resources.Notifications.Beep.wav" and "...Beep.mp3".
        var allKnownNames = allAvailableExtensions.Select(extension => $"{typeof(EmbeddedSoundLibrarySource).Namespace}.{name}{extension}").ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"All known sound extensions: {allKnownNames.DumpToString()} (name: {name})");
        }
        
        string found = null;
        
        // The break only leaves the inner loop, so the scan goes on after a match. If both
        // Beep.wav and Beep.mp3 exist, found ends up as whichever comes later in ResourceNames.
        foreach (var currentName in ResourceNames)
        {
            foreach (var knownName in allKnownNames)
            {
                if (string.Equals(currentName, knownName, StringComparison.OrdinalIgnoreCase))
                {
                    // The match ignores case, so this logs only when the caller's casing differs
                    // from the resource's.
                    if (currentName != knownName && Log.IsDebugEnabled)
                    {
                        Log.Debug($"Found known embedded resource - {currentName} == {knownName}");
                    }
                    // Keeps the resource's own spelling, so the stream below is requested under
                    // its exact name.
                    found = currentName;
                    break;
                }
            }
        }
        
        if (string.IsNullOrEmpty(found))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to find embedded resource with the name {name}, known resources: {allKnownNames.DumpToString()}");
            }
            result = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading embedded sound file {found}");
        }
        
        var stream = assembly.GetManifestResourceStream(found);
        if (stream == null)
        {
            var resources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load {found}, known resources:\n{resources.DumpToString()}");
            }
            result = null;
            return false;
        }
        
        using (stream)
        {
            // The whole resource is read into one array sized from the stream's length.
            var memBlock = new byte[stream.Length];
            stream.Read(memBlock, 0, memBlock.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded embedded sound of length {memBlock.Length}, name: {found}");
            }
            result = memBlock;
            return true;
        }
    }
}
