/*
 * Extends the Monaco hover provider contract with methods that bind a Roslyn workspace document
 * and register with an editor.
 */
using System.Threading.Tasks;
using BlazorMonacoEditor;
using BlazorMonacoEditor.Scaffolding;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Services
{
    public interface IRoslynHoverProvider : IHoverProvider
    {
        Task SetDocument(Workspace workspace, DocumentId documentId);

        Task Register(MonacoEditorId editorId);
    }
}
