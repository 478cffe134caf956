using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class CodeEditorTabs : BlazorReactiveComponent<ICEContext>
{
}
