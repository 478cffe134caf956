/*
 * Reactive Blazor component that takes one parameter from its parent, a CodeFileType.
 */
using LorraLia.Repl;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class CodeEditorFileIcon : BlazorReactiveComponent
{
    [Parameter] public CodeFileType FileType { get; set; }
}
