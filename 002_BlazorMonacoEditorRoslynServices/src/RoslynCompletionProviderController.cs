using System.Threading.Tasks;
using LorraLia.Scripting.Roslyn;
using Microsoft.CodeAnalysis;

namespace BlazorMonacoEditor.Roslyn.Services
{
    /// <summary>
    /// Holds one completion provider, over the document the editor set last.
    /// </summary>
    public sealed class RoslynCompletionProviderController : IRoslynCompletionProviderController
    {
        private readonly RoslynCompletionProvider completionProvider = new();

        public IRoslynCompletionProvider CompletionProvider => completionProvider;

        /// <summary>
        /// The editor takes its completions from CompletionProvider; there is nothing more to register.
        /// </summary>
        public Task Register()
        {
            return Task.CompletedTask;
        }

        public void SetWorkspace(Workspace workspace)
        {
            completionProvider.Workspace = workspace;
        }

        public void SetDocumentId(string modelId, DocumentId documentId)
        {
            completionProvider.DocumentId = documentId;
        }
    }
}
