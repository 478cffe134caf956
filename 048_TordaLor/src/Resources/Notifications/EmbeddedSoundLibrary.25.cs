/*
 * Supplies sound data that is embedded in this assembly as manifest resources, looked up by a
 * short source name. The static constructor takes one snapshot of the assembly's manifest resource
 * names, and the instance constructor filters it by supported extension to publish the list of
 * available source names. TryToLoadSourceByName first checks a case-insensitive byte cache and, on
 * a miss, calls TryToLoadFromAssembly under a lock to match candidate names against the snapshot
 * and read the stream. Only successful loads are cached, so a missing name is searched for again
 * on every request.
 */
using TordaLor.Audio.Services;
using TordaLor.Scaffolding;
using System.IO;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Concurrent;

namespace TordaLor.Resources.Notifications;

#nullable enable

internal sealed class EmbeddedSoundLibrary : 
    TordaLor.Audio.Services.SoundLibrarySourceBase,
    TordaLor.Audio.Services.IEmbeddedSoundLibrarySource, 
    TordaLor.Audio.Services.ISoundLibrarySource
  {
    /// <summary>
    /// Assigned once in the static constructor, before any instance can log.
    /// </summary>
    private static readonly TordaLor.Logging.IFluentLog Log;
    /// <summary>
    /// Snapshot of every manifest resource name, read once per process; both the name filtering and
    /// the lookups work from this array, not from a fresh query.
    /// </summary>
    private static readonly string[] ResourceNames;
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys compare case-insensitively, so "Ding" and "ding" share one cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>((IEqualityComparer<string>) StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Holds the names built in the constructor; the collection is never changed afterwards.
    /// </summary>
    public override ReadOnlyObservableCollection<string> SourceName
    {
      get
        => sourceNames;
    }

    /// <summary>
    /// Returns true with cached or freshly read bytes; on false, resourceBytes is null and must not
    /// be used.
    /// </summary>
    public override bool TryToLoadSourceByName(string name, out byte[] resourceBytes)
    {
      // Stays false unless the locked load below succeeds.
      bool result = default;
      if (Log.IsDebugEnabled) Log.Debug($"{global::ResourceLookup.GetResourceString(32889)}{name}{global::ResourceLookup.GetResourceString(32942)}{cache.Count}{global::ResourceLookup.GetResourceString(33040)}");
      // A lock-free fast path; a hit returns the cached array itself, with no copy made.
      if (cache.TryGetValue(name, out resourceBytes))
      {
        if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(33151) + name);
        return true;
      }
      if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(44260) + name + global::ResourceLookup.GetResourceString(44403));
      // The lock is taken only on a miss, so a read from the assembly runs on one thread at a
      // time.
      lock (cache)
      {
        byte[]? loadedBytes;
        if (!TryToLoadFromAssembly(name, out loadedBytes) || loadedBytes is null)
        {
          Log.Warn(global::ResourceLookup.GetResourceString(44418) + name);
          // The null-forgiving value satisfies the out parameter; callers rely on the false return
          // instead.
          resourceBytes = null!;
          return false;
        }
        if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(44467) + name);
        // Stored under the requested name, so later requests in any casing are served from the
        // cache.
        cache[name] = loadedBytes;
        resourceBytes = loadedBytes;
        result = true;
      }
      return result;
    }

    private bool TryToLoadFromAssembly(string name, out byte[]? resourceBytes)
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      string? resourceNamespace = typeof (EmbeddedSoundLibrary).Namespace;
      // Builds the full manifest names to try by prefixing each name-plus-extension variant from
      // the base class with this type's namespace and a separator string.
      string[] candidates = GetFileNamesWithExtensions(name).Select(candidate => resourceNamespace + global::ResourceLookup.GetResourceString(33581) + candidate).ToArray();
      if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(41624) + candidates.DumpToString() + global::ResourceLookup.GetResourceString(41682));
      string? resourceName = default;
      // The break leaves only the inner loop, so when several manifest names match, the match that
      // comes latest in ResourceNames is kept.
      for (var resourceIdx = 0; resourceIdx < ResourceNames.Length; resourceIdx++)
      {
        string resource = ResourceNames[resourceIdx];

        for (var candidateIdx = 0; candidateIdx < candidates.Length; candidateIdx++)
        {
          string candidate = candidates[candidateIdx];
          if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
            continue;
          // The ordinal inequality is true only when the two names match by ignoring case and
          // differ in casing, so only that case is logged.
          if (resource != candidate && Log.IsDebugEnabled) Log.Debug($"{global::ResourceLookup.GetResourceString(41765)}{resource}{global::ResourceLookup.GetResourceString(41795)}{candidate}{global::ResourceLookup.GetResourceString(41820)}");
          resourceName = resource;
          break;
        }
      }

      // No candidate matched any manifest name, so there is nothing to open.
      if (string.IsNullOrEmpty(resourceName))
      {
        if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(41827) + name + global::ResourceLookup.GetResourceString(41149));
        resourceBytes = null;
        return false;
      }

      if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(41139) + resourceName + global::ResourceLookup.GetResourceString(41682));
      using Stream? stream = assembly.GetManifestResourceStream(resourceName);
      if (stream is null)
      {
        // The complete list of manifest names is fetched only here, so the log shows what actually
        // exists.
        string[] manifestResourceNames = assembly.GetManifestResourceNames();
        if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(41152) + resourceName + global::ResourceLookup.GetResourceString(41199) + manifestResourceNames.DumpToString());
        resourceBytes = null;
        return false;
      }

      // The buffer is sized from the stream's Length, which requires a seekable manifest stream.
      byte[] buffer = new byte[stream.Length];
      stream.Read(buffer, 0, buffer.Length);
      if (Log.IsDebugEnabled) Log.Debug($"{global::ResourceLookup.GetResourceString(41273)}{resourceName}{global::ResourceLookup.GetResourceString(41295)}{buffer.Length}{global::ResourceLookup.GetResourceString(41282)}");
      resourceBytes = buffer;
      return true;
    }

    static EmbeddedSoundLibrary()
    {
      Log = typeof (EmbeddedSoundLibrary).PrepareLogger();
      ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    }

    public EmbeddedSoundLibrary()
    {
      if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(33516) + ResourceNames.DumpToString());
      string? resourceNamespace = typeof (EmbeddedSoundLibrary).Namespace;
      ISet<string> extensions = GetSupportedExtensions();
      // Each manifest name is paired with a short name made by removing the namespace and
      // separator and then the extension; only names whose extension is in the supported set,
      // compared without regard to case, are kept.
      string[] array = ResourceNames.Select<string, global::ResourceMapping<string, string>>(resourceName => new global::ResourceMapping<string, string>(resourceName, Path.GetFileNameWithoutExtension(resourceName.Replace(resourceNamespace + global::ResourceLookup.GetResourceString(33548), string.Empty)))).Where<global::ResourceMapping<string, string>>(mapping => extensions.Any<string>(extension => string.Equals(extension, Path.GetExtension(mapping.InternalResourceName), StringComparison.OrdinalIgnoreCase))).Select<global::ResourceMapping<string, string>, string>(mapping => mapping.SourceName).ToArray<string>();
      sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>((IEnumerable<string>) array));
      if (Log.IsDebugEnabled) Log.Debug(global::ResourceLookup.GetResourceString(33538) + resourceNamespace + global::ResourceLookup.GetResourceString(33664) + array.DumpToString<string>());
    }
  }
