using System.IO;
using LorraLia.Repl.Internal;

namespace LorraLia.Repl.Services;

/// <summary>
/// Saves and loads compiled script state (assemblies of every project plus package references).
/// </summary>
internal interface IAuraScriptWorkspaceStateSerializer
{
    void SerializeToFile(CompiledScriptData scriptData, FileInfo targetFile);

    void SerializeToStream(CompiledScriptData scriptData, Stream outputStream);

    CompiledScriptData DeserializeFromFile(FileInfo sourceFile);

    CompiledScriptData DeserializeFromStream(Stream inputStream);
}
