using System.Threading.Tasks;

namespace BlazorMonacoEditor.Roslyn.Services
{
    /// <summary>
    /// Holds a C# completion provider and registers it with the editor.
    /// </summary>
    public interface IRoslynCompletionProviderController
    {
        IRoslynCompletionProvider CompletionProvider { get; }
        Task Register();
    }
}
