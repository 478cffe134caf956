using BlazorMonacoEditor.Roslyn.Services;
using LorraLia.Blazor.Shared.CodeEditor.Completion;
using LorraLia.Blazor.Shared.CodeEditor.Hover;
using LorraLia.Blazor.Shared.CodeEditor.Services;
using LorraLia.Blazor.Shared.CodeEditor.Signatures;
using LorraLia.Scripting.Services.QuickInfo;
using LorraLia.Scripting.Services.SignatureHelp;
using Unity;
using Unity.Extension;

namespace LorraLia.Blazor.Shared.Prism;

/// <summary>
/// Registers the C# script editor's language services: completion, hover (quick info), signature help and code
/// actions, each over Roslyn, one per editor; 002's completion controller of the single-document code editor and the editor's interop (the stand-in's).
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
            .RegisterSingleton<BlazorMonacoEditor.Services.IMonacoInterop, BlazorMonacoEditor.Services.MonacoInterop>();
    }
}
