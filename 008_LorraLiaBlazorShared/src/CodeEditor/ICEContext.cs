/*
 * Defines the editor's read-only, diagnostics and file-tree modes and the contract a code editor
 * context exposes: the script, its observable items and diagnostics, file templates, commands, and
 * loading or busy states taken as disposable scopes with a reason.
 */
using System.Collections.Generic;
using DynamicData;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.Repl;
using OneOf;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor;

/// <summary>
/// The values combine bitwise, so NoRename | NoEdit gives 3 and blocks both renaming and editing,
/// while None is 0 and means no restriction.
/// </summary>
[Flags]
public enum CodeEditorReadonlyState
{
    None = 0,
    NoRename = 1,
    NoEdit = 2,
}

public enum CsharpCodeEditorDiagnosticsMode
{
    Minimized,
    Maximized
}

public enum CsharpCodeEditorFileTreeMode
{
    Hidden,
    Tree,
    Tabs,
}


public interface ICEContext
{
    bool ShowCodeMap { get; }
    bool IsReadOnly { get; }
    bool ShowReadOnly { get; set; }
    
    IAuraScript Script { get; }

    bool IsCompiling { get; }
    CEItemBase? SelectedItem { get; set; }

    IObservableList<CEItemBase> Items { get; }

    IObservableList<CompilationDiagnostic> Diagnostics { get; }

    IReadOnlyList<CodeEditorFileTemplate> FileTemplates { get; }
    
    ICommandWrapper AddItemCommand { get; }
    ICommandWrapper AddEmbeddedResourceCommand { get; }
    ICommandWrapper RemoveItemCommand { get; }
    ICommandWrapper RenameItemCommand { get; }
    ICommandWrapper ShowScriptPropertiesCommand { get; }

    bool IsLoading { get; }
    IDisposable StartLoading(string reason);

    IDisposable MarkAsBusy(string reason);

    void AddItemsToContextMenu(IList<BlazorContextMenuItem> itemsList);
}
