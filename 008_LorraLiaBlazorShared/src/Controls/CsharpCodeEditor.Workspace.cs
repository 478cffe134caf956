using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.Controls;

public partial class CsharpCodeEditor
{
    /// <summary>
    /// A change of the edited document in the workspace becomes the editor's SourceText and is
    /// reported through SourceTextChanged.
    /// </summary>
    private void OnWorkspaceChanged(object sender, WorkspaceChangeEventArgs e)
    {
        if (e.DocumentId != DocumentId)
        {
            return;
        }

        var document = e.NewSolution.GetDocument(DocumentId);
        if (document == null || !document.TryGetText(out var text))
        {
            return;
        }

        SourceText = text;
        InvokeAsync(() => SourceTextChanged.InvokeAsync(text));
    }

    public override ValueTask DisposeAsync()
    {
        if (Workspace != null)
        {
            Workspace.WorkspaceChanged -= OnWorkspaceChanged;
        }

        return base.DisposeAsync();
    }
}
