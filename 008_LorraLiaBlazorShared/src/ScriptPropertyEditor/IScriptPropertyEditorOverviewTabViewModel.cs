/*
 * The view model contract for the overview tab. It shows counts of documents, projects,
 * references, resources, packages and imports, and two settable flags, CompileOnStartup and
 * PreserveBinaries. Binary transfer and solution export each expose availability, busy and status
 * members plus commands. It ends with created, compiled and changed times and version texts.
 */
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface IScriptPropertyEditorOverviewTabViewModel : IHasErrorProvider
{
    ICanSetErrors ErrorProvider { get; }

    string InternalName { get; }

    int DocumentsCount { get; }

    int ProjectsCount { get; }

    int MetadataReferencesCount { get; }

    int AdditionalDocumentsCount { get; }

    int EmbeddedResourcesCount { get; }

    int PackageReferencesCount { get; }

    int ImportsCount { get; }

    bool CompileOnStartup { get; set; }

    bool PreserveBinaries { get; set; }

    /// <summary>
    /// Binary transfer follows a pattern of Has, Can and Busy flags plus a status text; solution
    /// export repeats it below.
    /// </summary>
    bool HasBinaryTransferActions { get; }

    bool CanRunBinaryTransfer { get; }

    bool IsBinaryTransferBusy { get; }

    string BinaryTransferStatusText { get; }

    string BinaryTransferHintText { get; }

    bool HasSolutionExportAction { get; }

    bool CanExportSolution { get; }

    bool IsSolutionExportBusy { get; }

    string SolutionExportStatusText { get; }

    ICommandWrapper ExportBinariesCommand { get; }

    ICommandWrapper ImportBinariesCommand { get; }

    ICommandWrapper ExportSolutionCommand { get; }

    string CreatedAtText { get; }

    string CompiledAtText { get; }

    string ChangedAtText { get; }

    string DependentVersionText { get; }

    string CompiledVersionText { get; }
}
