using System.Threading.Tasks;
using AntDesign;
using LorraLia.Blazor.Shared.ScriptPropertyEditor;
using LorraLia.Repl;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.Services;

/// <summary>
/// Shows the script properties editor (AuraScriptPropertiesEditor over a ScriptPropertyEditorViewModel of the script,
/// edited in place) in an AntDesign modal; the task ends when the dialog is closed. The editor has no embedded
/// resources tab: the script keeps no embedded resources.
/// </summary>
public sealed class AuraScriptPropertiesEditorDisplayer : IAuraScriptPropertiesEditorDisplayer
{
    private readonly ModalService modalService;
    private readonly IFactory<ScriptPropertyEditorViewModel, string, ScriptPropertyEditorStoredScript, IAuraScript, ScriptPropertyEditorEditSession, IScriptPropertyEditorEmbeddedResourcesTabViewModel> viewModelFactory;

    public AuraScriptPropertiesEditorDisplayer(
        ModalService modalService,
        IFactory<ScriptPropertyEditorViewModel, string, ScriptPropertyEditorStoredScript, IAuraScript, ScriptPropertyEditorEditSession, IScriptPropertyEditorEmbeddedResourcesTabViewModel> viewModelFactory)
    {
        this.modalService = modalService;
        this.viewModelFactory = viewModelFactory;
    }

    public async Task ShowDialogAsync(AuraScriptPropertiesEditorArgs args)
    {
        var viewModel = viewModelFactory.Create(args.Script.Title, null, args.Script, new ScriptPropertyEditorEditSession(args.Script), null);
        var closed = new TaskCompletionSource();
        var modal = await modalService.CreateModalAsync(new ModalOptions
        {
            Title = viewModel.Title,
            Content = builder =>
            {
                builder.OpenComponent<AuraScriptPropertiesEditor>(0);
                builder.AddAttribute(1, nameof(AuraScriptPropertiesEditor.DataContext), viewModel);
                builder.CloseComponent();
            },
            Footer = null,
            DestroyOnClose = true,
            AfterClose = () =>
            {
                viewModel.Dispose();
                closed.TrySetResult();
                return Task.CompletedTask;
            },
        });
        viewModel.CloseController = new CloseController(() => modal.CloseAsync());
        await closed.Task;
    }
}
