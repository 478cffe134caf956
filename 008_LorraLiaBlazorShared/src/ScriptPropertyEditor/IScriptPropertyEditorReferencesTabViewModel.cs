/*
 * The view model contract for the references tab. It holds a filterable list of installed
 * references and one of available assemblies, each with a count, a count text and a truncation
 * flag and message. One selected reference is shared by the add and remove commands. There is also
 * a custom-assembly command, a refresh command and a busy flag.
 */
using System.Collections.Generic;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System.IO;
using LorraLia.Repl;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface IScriptPropertyEditorReferencesTabViewModel : IHasErrorProvider
{
    ICanSetErrors ErrorProvider { get; }

    string Title { get; }

    string Description { get; }

    string FilterText { get; set; }

    /// <summary>
    /// The same selection slot serves both lists, so AddSelectedReferenceCommand and
    /// RemoveSelectedReferenceCommand act on whatever item is chosen here.
    /// </summary>
    ScriptPropertyEditorReferenceViewItem SelectedReference { get; set; }

    IReadOnlyList<ScriptPropertyEditorReferenceViewItem> InstalledReferences { get; }

    int InstalledReferencesCount { get; }

    string InstalledReferencesCountText { get; }

    bool IsInstalledReferencesTruncated { get; }

    string InstalledReferencesTruncationMessage { get; }

    IReadOnlyList<ScriptPropertyEditorReferenceViewItem> AvailableAssemblies { get; }

    int AvailableAssembliesCount { get; }

    string AvailableAssembliesCountText { get; }

    bool IsAvailableAssembliesTruncated { get; }

    string AvailableAssembliesTruncationMessage { get; }

    bool IsRefreshing { get; }

    ICommandWrapper RefreshReferencesCommand { get; }

    ICommandWrapper AddSelectedReferenceCommand { get; }

    /// <summary>
    /// This is separate from AddSelectedReferenceCommand, which adds from the listed assemblies.
    /// </summary>
    ICommandWrapper AddCustomAssemblyCommand { get; }

    ICommandWrapper RemoveSelectedReferenceCommand { get; }

    /// <summary>
    /// Loads the references of the given script and the assemblies found in the application folder with the
    /// probing options; called each time the tab is selected.
    /// </summary>
    void Initialize(IAuraScript script, EnumerationOptions probingOptions, string applicationPath);
}
