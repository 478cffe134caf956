namespace LorraLia.Repl.Visitors;

internal sealed partial class AuraScriptSerializerVisitor
{
    /// <summary>
    /// Name of the script document in the workspace.
    /// </summary>
    public const string ScriptFileName = "Script.csx";

    /// <summary>
    /// Name the script gets in a saved project, where it is built as the program's top-level code.
    /// </summary>
    public const string ScriptFileNameAlt = "Script.cs";

    private const string TargetFramework = "net8.0-windows";

    private const string OutputType = "Exe";

    private const string FrameworkReference = "Microsoft.AspNetCore.App";
}
