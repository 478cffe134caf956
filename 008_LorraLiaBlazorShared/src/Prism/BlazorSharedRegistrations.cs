using BlazorMonacoEditor.Roslyn.Services;
using LorraLia.Blazor.Shared.CodeEditor.Completion;
using LorraLia.Blazor.Shared.CodeEditor.Hover;
using LorraLia.Blazor.Shared.CodeEditor.Services;
using LorraLia.Blazor.Shared.CodeEditor.Signatures;
using LorraLia.Blazor.Shared.ScriptPropertyEditor;
using LorraLia.Blazor.Shared.Services;
using AntDesign;
using LorraLia.Repl;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor.Prism;
using TordaLor.Prism;
using LorraLia.Scripting.Services.QuickInfo;
using LorraLia.Scripting.Services.SignatureHelp;
using Unity;
using Unity.Extension;

namespace LorraLia.Blazor.Shared.Prism;

/// <summary>
/// Registers the C# script editor's language services: completion, hover (quick info), signature help and code
/// actions, each over Roslyn, one per editor; 002's completion controller of the single-document code editor and the editor's interop (the stand-in's);
/// the script properties editor's tabs and its displayer, which shows it through the web view's AntDesign ModalService.
/// </summary>
public sealed class BlazorSharedRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container
            .RegisterSingleton<IRoslynQuickInfoProvider, RoslynQuickInfoProvider>()
            .RegisterSingleton<LorraLia.Scripting.Services.SignatureHelp.ISignatureHelpProvider, SignatureHelpProvider>()
            .RegisterType<IScriptCompletionProvider, ScriptCompletionProvider>()
            .RegisterType<IRoslynHoverProvider, RoslynHoverProvider>()
            .RegisterType<IRoslynSignatureHelpProvider, RoslynSignatureHelpProvider>()
            .RegisterType<IRoslynCodeActionProvider, RoslynCodeActionProvider>()
            .RegisterType<IRoslynCompletionProviderController, RoslynCompletionProviderController>()
            .RegisterSingleton<BlazorMonacoEditor.Services.IMonacoInterop, BlazorMonacoEditor.Services.MonacoInterop>()
            .RegisterType<IScriptPropertyEditorOverviewTabViewModel, ScriptPropertyEditorOverviewTabViewModel>()
            .RegisterType<IScriptPropertyEditorNugetTabViewModel, ScriptPropertyEditorNugetTabViewModel>()
            .RegisterType<IScriptPropertyEditorReferencesTabViewModel, ScriptPropertyEditorReferencesTabViewModel>();
        var container = Container;
        BlazorServiceCollection.Instance.AddScoped<IAuraScriptPropertiesEditorDisplayer>(x => new AuraScriptPropertiesEditorDisplayer(
            x.GetRequiredService<ModalService>(),
            container.Resolve<IFactory<ScriptPropertyEditorViewModel, string, ScriptPropertyEditorStoredScript, IAuraScript, ScriptPropertyEditorEditSession, IScriptPropertyEditorEmbeddedResourcesTabViewModel>>()));
    }
}
