/*
 * Hosts a Monaco editor for one C# document of a Roslyn workspace and exposes the document's text
 * as a bindable parameter. Each time parameters are set, it fetches the document's semantic model
 * and syncs its non-hidden diagnostics into a source list, which backs the read-only Diagnostics
 * list. After the first render it subscribes to workspace changes and hands the workspace, editor
 * id and document id to the completion controller, so Workspace and DocumentId must be set by
 * then.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;
using BlazorMonacoEditor;
using BlazorMonacoEditor.Roslyn;
using BlazorMonacoEditor.Roslyn.Services;
using DynamicData;
using LorraLia.Repl;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.Controls;

public partial class CsharpCodeEditor : BlazorReactiveComponent
{
    private readonly SourceList<CompilationDiagnostic> diagnostics = new();

    public CsharpCodeEditor()
    {
        Diagnostics = diagnostics.AsObservableList();
    }

    [Parameter]
    public SourceText SourceText { get; set; } = SourceText.From("");

    [Parameter]
    public EventCallback<SourceText> SourceTextChanged { get; set; }

    [Parameter]
    public Workspace Workspace { get; set; } = null!;

    [Parameter]
    public DocumentId DocumentId { get; set; } = null!;
    
    public MonacoEditor MonacoEditorRef { get; set; }

    public string DocumentIdAsString
    {
        get => DocumentId.Id.ToString();
        // Keeps the current project and replaces only the Guid; a string that is not a Guid makes
        // Guid.Parse throw a FormatException.
        set => DocumentId = DocumentId.CreateFromSerialized(DocumentId.ProjectId, Guid.Parse(value));
    }

    /// <summary>
    /// The compile errors and warnings of the document as it stands in the workspace, taken again each time the
    /// editor's parameters are set (a change of the document re-renders the parent through SourceTextChanged).
    /// </summary>
    public IObservableList<CompilationDiagnostic> Diagnostics { get; }

    [Inject]
    public IRoslynCompletionProviderController RoslynCompletionProviderController { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        var model = Workspace?.CurrentSolution.GetDocument(DocumentId) is { } document ? await document.GetSemanticModelAsync() : null;
        var current = model?.GetDiagnostics().Where(x => x.Severity != DiagnosticSeverity.Hidden).Select(CompilationDiagnostic.FromCSharpDiagnostic).ToList();
        // A missing workspace, document or model gives null, which clears the list. EditDiff
        // changes only the items that differ, so subscribers hear nothing about diagnostics that
        // stay the same.
        diagnostics.EditDiff(current ?? []);
    }

    protected override Task OnAfterFirstRenderAsync()
    {
        Workspace.WorkspaceChanged += OnWorkspaceChanged;
        RoslynCompletionProviderController.SetWorkspace(Workspace);
        // MonacoEditorRef is filled only once the component has rendered, which is why this runs
        // after the first render.
        RoslynCompletionProviderController.SetDocumentId(MonacoEditorRef!.UUID, DocumentId);
        return base.OnAfterFirstRenderAsync();
    }
}
