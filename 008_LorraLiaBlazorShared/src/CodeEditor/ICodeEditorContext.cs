/*
 * Describes what a code editor exposes to its components: the script, the selected item,
 * observable lists of items and compilation diagnostics, the file templates, and commands to add,
 * remove and rename items.
 */
using AntDesign;
using DynamicData;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.Repl;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor;

public interface ICodeEditorContext
{
    bool ShowCodeMap { get; }
    
    /// <summary>
    /// Settable, unlike ShowCodeMap, which callers can only read.
    /// </summary>
    bool ShowReadOnly { get; set; }

    IAuraScript Script { get; }

    CEItemBase SelectedItem { get; set; }

    /// <summary>
    /// DynamicData's IObservableList lets subscribers react to each add or remove.
    /// </summary>
    IObservableList<CEItemBase> Items { get; }

    IObservableList<CompilationDiagnostic> Diagnostics { get; }

    IReadOnlyList<CodeEditorFileTemplate> FileTemplates { get; }

    ICommandWrapper AddItemCommand { get; }

    ICommandWrapper RemoveItemCommand { get; }

    ICommandWrapper RenameItemCommand { get; }
}
