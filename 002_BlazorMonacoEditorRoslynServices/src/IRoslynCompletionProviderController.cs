using System.Threading.Tasks;
using LorraLia.Scripting.Roslyn;
using Microsoft.CodeAnalysis;

namespace BlazorMonacoEditor.Roslyn.Services
{
    /// <summary>
    /// Holds a C# completion provider and registers it with the editor.
    /// </summary>
    public interface IRoslynCompletionProviderController
    {
        IRoslynCompletionProvider CompletionProvider { get; }
        Task Register();

        /// <summary>
        /// The workspace, and the document of the editor model with the given id, that completions are made for.
        /// </summary>
        void SetWorkspace(Workspace workspace);
        void SetDocumentId(string modelId, DocumentId documentId);
    }
}
