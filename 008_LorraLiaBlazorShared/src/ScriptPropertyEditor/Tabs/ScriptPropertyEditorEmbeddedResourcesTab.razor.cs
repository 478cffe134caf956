/*
 * Embedded resources tab bound to its view model interface. It receives the editor context as a
 * cascading parameter from an ancestor.
 */
using AntDesign;
using LorraLia.Blazor.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor.Tabs
{
    public partial class ScriptPropertyEditorEmbeddedResourcesTab : BlazorReactiveComponent<IScriptPropertyEditorEmbeddedResourcesTabViewModel>
    {
        [CascadingParameter]
        public ISPEContext SPEContext { get; set; } = default!;
    }
}
