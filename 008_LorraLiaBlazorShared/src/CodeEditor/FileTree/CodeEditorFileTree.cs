/*
 * Declares a file-tree Blazor component built on the reactive base with ICodeEditorContext as its
 * type argument; it adds no members of its own.
 */
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.CodeEditor.FileTree;

public class CodeEditorFileTree : BlazorReactiveComponent<ICodeEditorContext>
{
}
