/*
 * Script file provider that finds nothing: every member returns null, giving no file info,
 * directory contents, change token or manifest names, so callers must handle null.
 */
using System.Runtime.Loader;
using Microsoft.Extensions.FileProviders;
using LorraLia.Repl;
using TordaLor.Logging;

namespace LorraLia.Scripting.Scaffolding;

public sealed class ScriptEmbeddedResourceFileProvider : IScriptFileProvider
{
    public IFluentLog Log { get; }

    public IFileInfo GetFileInfo(string subpath)
    {
        return null;
    }

    public IDirectoryContents GetDirectoryContents(string subpath)
    {
        return null;
    }

    public Microsoft.Extensions.Primitives.IChangeToken Watch(string filter)
    {
        return null;
    }

    public string[] GetManifestNames()
    {
        return null;
    }
}
