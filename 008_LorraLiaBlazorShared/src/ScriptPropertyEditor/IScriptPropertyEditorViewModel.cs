/*
 * The top-level editor view model contract. It joins ISPEContext, the operation runner and an
 * error provider, and holds the selected tab and four tab view models.
 */
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface IScriptPropertyEditorViewModel : ISPEContext, IScriptPropertyEditorOperationRunner, IHasErrorProvider
{
    ICanSetErrors ErrorProvider { get; }

    string Title { get; }

    /// <summary>
    /// This chooses among the four ScriptPropertyEditorTabKind values, one per tab property below.
    /// </summary>
    ScriptPropertyEditorTabKind SelectedTab { get; set; }

    ICommandWrapper CloseCommand { get; }

    IScriptPropertyEditorOverviewTabViewModel OverviewTab { get; }

    IScriptPropertyEditorNugetTabViewModel NugetTab { get; }

    IScriptPropertyEditorReferencesTabViewModel ReferencesTab { get; }

    IScriptPropertyEditorEmbeddedResourcesTabViewModel EmbeddedResourcesTab { get; }
}
