/*
 * NuGet tab bound to its view model interface. It receives the editor context as a cascading
 * parameter from an ancestor.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.AspNetCore.Components;
using TordaLor;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor.Tabs
{
    public partial class ScriptPropertyEditorNugetTab : BlazorReactiveComponent<IScriptPropertyEditorNugetTabViewModel>
    {
        [CascadingParameter]
        public ISPEContext SPEContext { get; set; } = default!;
    }
}
