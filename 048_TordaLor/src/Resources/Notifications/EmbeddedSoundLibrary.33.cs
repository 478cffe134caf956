/*
 * Exposes sound resources embedded in this assembly as a named sound library and loads their bytes
 * on demand. The constructor takes the assembly's manifest resource names and keeps those whose
 * extension is one the base class supports. It turns each into a short source name and publishes
 * the list once. TryToLoadSourceByName serves bytes from a case-insensitive cache. On a miss it
 * calls TryLoadResource, which maps the short name back to a full resource name and reads the
 * whole stream into an array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : TordaLor.Audio.Services.SoundLibrarySourceBase, TordaLor.Audio.Services.IEmbeddedSoundLibrarySource, TordaLor.Audio.Services.ISoundLibrarySource
{
    public EmbeddedSoundLibrary()
    {
        if (fluentLog.IsDebugEnabled)
        {
            fluentLog.Debug(ResourceStringLookup.LookupString(10006) + ResourceNames.DumpToString());
        }
        var namespaceName = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // Each resource name is paired with its short form. The short form removes the namespace
        // plus a looked-up string wherever they occur, then drops the directory part and the
        // extension. The filter checks the extension of the full resource name, not of the short
        // one, against the supported list, ignoring case.
        IEnumerable<global::ResourceNameMapping<string, string>> enumerable = Enumerable.Where(Enumerable.Select(ResourceNames, resourceName => 
        {
            return new global::ResourceNameMapping<string, string>(resourceName, Path.GetFileNameWithoutExtension(resourceName.Replace(namespaceName + ResourceStringLookup.LookupString(9994), string.Empty)));
        } ), entry =>
        {
            return supportedExtensions.Any(extension => 
            {
                return string.Equals(extension, Path.GetExtension(entry.InternalResourceName), StringComparison.OrdinalIgnoreCase);
            } );
        });
        var sourceNames = enumerable.Select(entry => 
        {
            return entry.SourceName;
        } ).ToArray();
        // Built once from a snapshot, so the observable collection never changes after
        // construction.
        names = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));
        if (fluentLog.IsDebugEnabled)
        {
            fluentLog.Debug(ResourceStringLookup.LookupString(9160) + namespaceName + ResourceStringLookup.LookupString(9195) + sourceNames.DumpToString());
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => names;

    /// <summary>
    /// Returns true with cached or newly read bytes. Returns false with null bytes when no matching
    /// resource exists or it cannot be opened.
    /// </summary>
    public override bool TryToLoadSourceByName(string name, out byte[] bytes)
    {
        if (fluentLog.IsDebugEnabled)
        {
            fluentLog.Debug($"{ResourceStringLookup.LookupString(8706)}{name}{ResourceStringLookup.LookupString(8790)}{storage.Count}{ResourceStringLookup.LookupString(8796)}");
        }
        // Lock-free fast path. The dictionary ignores case, so lookups for "Bell" and "bell" hit
        // the same entry.
        if (storage.TryGetValue(name, out bytes))
        {
            if (fluentLog.IsDebugEnabled)
            {
                fluentLog.Debug(ResourceStringLookup.LookupString(8769) + name);
            }
            return true;
        }
        if (fluentLog.IsDebugEnabled)
        {
            fluentLog.Debug(ResourceStringLookup.LookupString(8828) + name + ResourceStringLookup.LookupString(8851));
        }
        // Loading runs under the dictionary's lock, so concurrent misses read resources one at a
        // time.
        lock (storage)
        {
            if (!TryLoadResource(name, out var resourceBytes) || resourceBytes == null)
            {
                fluentLog.Warn(ResourceStringLookup.LookupString(8863) + name);
                bytes = null;
                return false;
            }
            if (fluentLog.IsDebugEnabled)
            {
                fluentLog.Debug(ResourceStringLookup.LookupString(8886) + name);
            }
            // Cached under the name as the caller passed it.
            storage[name] = resourceBytes;
            bytes = resourceBytes;
            return true;
        }
    }

    private bool TryLoadResource(string name, out byte[] bytes)
    {
        var currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        var namespaceName = typeof(EmbeddedSoundLibrary).Namespace;
        // Candidate file names come from the base class for the requested name, and each is
        // prefixed with the namespace and a looked-up string to form a full resource name.
        var available = GetFileNamesWithExtensions(name).Select(candidate => namespaceName + ResourceStringLookup.LookupString(10018) + candidate).ToArray();
        if (fluentLog.IsDebugEnabled)
        {
            fluentLog.Debug(ResourceStringLookup.LookupString(8630) + available.DumpToString() + ResourceStringLookup.LookupString(8296));
        }
        string resolvedName = null;
        // The break only leaves the inner loop, so the search keeps scanning. When several
        // resources match, the last one in ResourceNames order is chosen.
        foreach (var internalName in ResourceNames)
        {
            foreach (var fullName in available)
            {
                if (!string.Equals(fullName, internalName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (internalName != fullName && fluentLog.IsDebugEnabled)
                {
                    fluentLog.Debug($"{ResourceStringLookup.LookupString(8339)}{internalName}{ResourceStringLookup.LookupString(8329)}{fullName}{ResourceStringLookup.LookupString(8378)}");
                }
                // The assembly's own spelling is kept, because GetManifestResourceStream matches
                // names exactly while this comparison ignores case.
                resolvedName = internalName;
                break;
            }
        }
        if (string.IsNullOrEmpty(resolvedName))
        {
            if (fluentLog.IsDebugEnabled)
            {
                fluentLog.Debug(ResourceStringLookup.LookupString(8358) + name + ResourceStringLookup.LookupString(8394));
            }
            bytes = null;
            return false;
        }
        if (fluentLog.IsDebugEnabled)
        {
            fluentLog.Debug(ResourceStringLookup.LookupString(8392) + resolvedName + ResourceStringLookup.LookupString(8296));
        }
        var streamInput = currentAssembly.GetManifestResourceStream(resolvedName);
        if (streamInput == null)
        {
            var allResourceNames = currentAssembly.GetManifestResourceNames();
            if (fluentLog.IsDebugEnabled)
            {
                fluentLog.Debug(ResourceStringLookup.LookupString(8421) + resolvedName + ResourceStringLookup.LookupString(16156) + allResourceNames.DumpToString());
            }
            bytes = null;
            return false;
        }
        using (var stream = streamInput)
        {
            // The buffer is sized to the full stream length, and the bytes go to the caller and
            // the cache without being copied.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            if (fluentLog.IsDebugEnabled)
            {
                fluentLog.Debug($"{ResourceStringLookup.LookupString(16181)}{resolvedName}{ResourceStringLookup.LookupString(16163)}{buffer.Length}{ResourceStringLookup.LookupString(16174)}");
            }
            bytes = buffer;
            return true;
        }
    }

    private readonly ReadOnlyObservableCollection<string> names;
    /// <summary>
    /// Shared by the lock-free reads and the locked loader. The key comparison ignores case.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> storage = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    private static readonly IFluentLog fluentLog = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(EmbeddedSoundLibrary), null);
    /// <summary>
    /// Read once when the type is initialised. It lists every manifest resource of the assembly
    /// that contains this class, including ones with unsupported extensions.
    /// </summary>
    private static readonly string[] ResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
}
