/*
 * The view model contract for the embedded-resources tab. It offers a filterable resource list
 * with count and truncation texts, a single selected resource plus a multi-selection keyed by
 * DocumentId, and a text model for the selected resource. Commands refresh, add files or folders,
 * save, view and remove resources. Initialize binds the tab to an IAuraScript.
 */
using System.Collections.Generic;
using BlazorMonacoEditor.Scaffolding;
using Microsoft.CodeAnalysis;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Repl;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface IScriptPropertyEditorEmbeddedResourcesTabViewModel : IHasErrorProvider
{
    ICanSetErrors ErrorProvider { get; }

    string FilterText { get; set; }

    IReadOnlyList<ScriptPropertyEditorEmbeddedResourceViewItem> EmbeddedResources { get; }

    int EmbeddedResourcesCount { get; }

    string EmbeddedResourcesCountText { get; }

    bool HasEmbeddedResources { get; }

    bool IsEmbeddedResourcesTruncated { get; }

    string EmbeddedResourcesTruncationMessage { get; }

    ScriptPropertyEditorEmbeddedResourceViewItem SelectedResource { get; set; }

    /// <summary>
    /// Because the selection is a set of DocumentId values, one resource can be selected at most
    /// once, however many times it is toggled.
    /// </summary>
    IReadOnlySet<DocumentId> SelectedResourceIds { get; }

    int SelectedResourcesCount { get; }

    bool HasSelectedResources { get; }

    string SelectedResourcesStatsText { get; }

    /// <summary>
    /// This holds the text of the selected resource for display in the editor.
    /// </summary>
    ITextModel SelectedResourceTextModel { get; }

    bool IsRefreshing { get; }

    ICommandWrapper RefreshEmbeddedResourcesCommand { get; }

    ICommandWrapper AddResourceCommand { get; }

    ICommandWrapper AddFolderCommand { get; }

    ICommandWrapper SaveSelectedResourceCommand { get; }

    ICommandWrapper ViewSelectedResourceCommand { get; }

    ICommandWrapper SaveAllResourcesCommand { get; }

    ICommandWrapper RemoveSelectedResourceCommand { get; }

    string Title { get; }

    string Description { get; }

    void SelectSingleResource(ScriptPropertyEditorEmbeddedResourceViewItem resource);

    /// <summary>
    /// This differs from SelectSingleResource by changing the membership of one resource rather
    /// than replacing the whole selection.
    /// </summary>
    void ToggleResourceSelection(ScriptPropertyEditorEmbeddedResourceViewItem resource);

    void SelectAllEmbeddedResources();

    /// <summary>
    /// Loads the embedded resources of the given script; called each time the tab is selected.
    /// </summary>
    void Initialize(IAuraScript script);
}
