/*
 * Holds the state and commands of one open tab in the REPL project editor: its owning editor,
 * project, document, text, name, file paths, plugins, diagnostics and file type. The class has no
 * logic of its own; Parent, Project and DocumentId can only be set during object initialization,
 * while Content, Name, FullPath, IsFlipped and IsReadOnly stay settable afterward.
 */
using System.Reactive.Disposables;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Scripting.Editor.Plugins;
using LorraLia.Shared.Services;
using LorraLia.Web.Repl;
using LorraLia.Web.Repl.Shared;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using TordaLor.Squirrel;

namespace LorraLia.Scripting.Projects;

public sealed class ReplProjectEditorTab : DisposableReactiveObjectWithLogger
{
    public ReplProjectEditor Parent { get; init; }
    public IReplProject Project { get; init; }
    /// <summary>
    /// Roslyn's identifier for the document within a solution that this tab edits.
    /// </summary>
    public DocumentId DocumentId { get; init; }

    public string Content { get; set; }

    public CommandWrapper RenameCommand { get; }
    public bool IsFlipped { get; set; }
    public string Name { get; set; }
    public IReadOnlyObservableCollection<ITextEditorPlugin> Plugins { get; }
    public IReadOnlyObservableCollection<CompilationDiagnostic> Diagnostics { get; }
    public CodeFileType FileType { get; }

    public string Path { get; }
    public string FullPath { get; set; }
    public bool IsReadOnly { get; set; }

    public ICommand CancelRenameCommand { get; }
    public string DefaultName { get; }
    public ICommand FormatDocument { get; }

    public ICommand CloseTabCommand { get; }
}
