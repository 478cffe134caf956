using System.Linq;
using LorraLia.Repl;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// The overview tab: the script's name, what its projects hold and its manager's flags and stamps. No binary
/// transfer or solution export is offered.
/// </summary>
public sealed class ScriptPropertyEditorOverviewTabViewModel : DisposableReactiveObjectWithLogger, IScriptPropertyEditorOverviewTabViewModel
{
    private readonly IAuraScript script;

    public ScriptPropertyEditorOverviewTabViewModel(IAuraScript script)
    {
        this.script = script;
        ErrorProvider = new ErrorProvider().AddTo(Anchors);
    }

    public ICanSetErrors ErrorProvider { get; }

    public string InternalName => script.Title;

    public int DocumentsCount => script.Projects.Sum(x => script.Workspace.CurrentSolution.GetProject(x)?.DocumentIds.Count ?? 0);

    public int ProjectsCount => script.Projects.Length;

    public int MetadataReferencesCount => script.MetadataReferences.Length;

    public int AdditionalDocumentsCount => script.Projects.Sum(x => script.Workspace.CurrentSolution.GetProject(x)?.AdditionalDocumentIds.Count ?? 0);

    public int EmbeddedResourcesCount => 0;

    public int PackageReferencesCount => script.PackageReferences.Length;

    public int ImportsCount => script.Imports.Length;

    public bool CompileOnStartup
    {
        get => script.Manager.CompileOnLoad;
        set => script.Manager.CompileOnLoad = value;
    }

    public bool PreserveBinaries
    {
        get => script.Manager.PreserveBinaries;
        set => script.Manager.PreserveBinaries = value;
    }

    public bool HasBinaryTransferActions => false;

    public bool CanRunBinaryTransfer => false;

    public bool IsBinaryTransferBusy => false;

    public string BinaryTransferStatusText => string.Empty;

    public string BinaryTransferHintText => string.Empty;

    public bool HasSolutionExportAction => false;

    public bool CanExportSolution => false;

    public bool IsSolutionExportBusy => false;

    public string SolutionExportStatusText => string.Empty;

    public ICommandWrapper ExportBinariesCommand { get; }

    public ICommandWrapper ImportBinariesCommand { get; }

    public ICommandWrapper ExportSolutionCommand { get; }

    public string CreatedAtText => script.Manager.CreatedAt.ToString();

    public string CompiledAtText => script.Manager.CompiledAt.ToString();

    public string ChangedAtText => script.Manager.ChangedAt.ToString();

    public string DependentVersionText => script.Manager.DependentVersion.ToString();

    public string CompiledVersionText => script.Manager.CompiledVersion.ToString();
}
