/*
 * Component over an ICEContext for C# editor diagnostics.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.CodeEditor;

public class CsharpCodeEditorDiagnostics : BlazorReactiveComponent<ICEContext>
{
    /// <summary>
    /// Set by the parent as a Blazor parameter.
    /// </summary>
    [Parameter]
    public CsharpCodeEditorDiagnosticsMode Mode { get; set; }
}
