/*
 * Code-behind for a Blazor component whose view model is an IScriptPropertyEditorViewModel; it
 * adds no behavior beyond its reactive base class.
 */
using System.Reactive.Disposables;
using System.Security.Cryptography;
using LorraLia.Blazor.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using AntDesign;
using BlazorMonacoEditor;
using LorraLia.Repl;
using OneOf;
using TordaLor.Logging;
using TordaLor.Modularity;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public partial class AuraScriptPropertiesEditor : BlazorReactiveComponent<IScriptPropertyEditorViewModel>
{
    protected override void OnInitialized()
    {
        // Only the base initialization runs; any setup added here should follow this call.
        base.OnInitialized();
    }
}
