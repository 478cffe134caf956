using Microsoft.Extensions.FileProviders;

namespace LorraLia.Repl;

/// <summary>
/// Files of a compiled script, with the names of the resources it carries.
/// </summary>
public interface IScriptFileProvider : IFileProvider
{
    string[] GetManifestNames();
}
