/*
 * Handed to each running operation so it can report status and observe cancellation.
 */
using System.Threading;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface IScriptPropertyEditorOperationContext
{
    CancellationToken CancellationToken { get; }

    void ReportStatus(string status);

    void ThrowIfCancellationRequested();
}
