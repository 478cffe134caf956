using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.Repl;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

/// <summary>
/// The file template offered for a C# script node.
/// </summary>
internal static class CSharpFileTemplateHelper
{
    public static readonly CodeEditorFileTemplate CSharpCodeTemplate = new CsharpFileTemplate { Name = "Script", FileType = CodeFileType.CSharp };
}
