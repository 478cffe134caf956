/*
 * Exposes the assembly's embedded manifest resources as files through the file-provider interface.
 * GetFileInfo looks up one resource by its exact manifest name. GetDirectoryContents lists only
 * the resources whose prefix-stripped names sit directly under a path. Only the logger is shared
 * state, and the watch token never signals a change.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LorraLia.Repl.Extensions.Roslyn;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

public sealed class ScriptEmbeddedResourceFileProvider : IScriptFileProvider
{
    public IFluentLog Log { get; } = typeof(ScriptEmbeddedResourceFileProvider).PrepareLogger();

    public string[] GetManifestNames()
    {
        var result = typeof(ScriptEmbeddedResourceFileProvider).Assembly.GetManifestResourceNames();
        Log.Debug($"Fetched manifest resource names:\n\t{string.Join("\n\t", result)}");
        return result;
    }

    public IFileInfo GetFileInfo(string subpath)
    {
        var resourceName = subpath;
        // subpath is used unchanged as the manifest name, so it must carry the full assembly
        // prefix; when no resource matches, a null stream is still wrapped and returned.
        var stream = typeof(ScriptEmbeddedResourceFileProvider).Assembly.GetManifestResourceStream(resourceName);
        Log.Debug($"REPL: resource found: {stream != null}");
        return new EmbeddedResourceFileInfo(resourceName, stream);
    }

    public IDirectoryContents GetDirectoryContents(string subpath)
    {
        var names = GetManifestNames();
        var scriptsBase = typeof(ScriptEmbeddedResourceFileProvider).Assembly.GetName().Name + ".Resources.";
        // One trailing separator is appended after trimming a non-empty path, so "scripts" matches
        // only entries under "scripts/" and not "scripts2".
        var trimmedPath = Path.TrimEndingDirectorySeparator(subpath ?? string.Empty);
        var continues = trimmedPath.Length == 0 ? string.Empty : trimmedPath + Path.DirectorySeparatorChar;
        var directContents = new List<IFileInfo>();
        foreach (var name in names)
        {
            // The assembly's ".Resources." prefix is stripped from each manifest name, which is
            // then compared against subpath.
            var normPath = name.Replace(scriptsBase, "");
            // Backslashes become forward slashes on both sides, so either separator style matches.
            if (!normPath.Replace("\\", "/").StartsWith(continues.Replace("\\", "/")))
                continue;

            // Names with a separator after the prefix and at least one more character belong to a
            // subdirectory and are skipped. For example, with continues "a/" and '/' as separator,
            // "a/b/c" is dropped while "a/b" and "a/b/" are kept.
            var ix = normPath.IndexOf(Path.DirectorySeparatorChar, continues.Length);
            if (ix > -1 && normPath.Length > ix + 1)
                continue;

            var stream = typeof(ScriptEmbeddedResourceFileProvider).Assembly.GetManifestResourceStream(name);
            var fileInfo = new EmbeddedResourceFileInfo(normPath, stream) { Name = normPath };
            directContents.Add(fileInfo);
        }

        Log.Debug($"Who got gathered: {directContents.Count}");
        return new DirectoryContents(directContents);
    }

    public IChangeToken Watch(string filter)
    {
        // Embedded resources are fixed in the assembly, so a token that never fires is enough.
        return NullChangeToken.Singleton;
    }
}
