/*
 * The contract for running an async operation that receives an
 * IScriptPropertyEditorOperationContext, with a running flag, a status text and a cancel command.
 */
using System;
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface IScriptPropertyEditorOperationRunner
{
    bool IsOperationRunning { get; }

    string OperationStatusText { get; }

    ICommandWrapper CancelOperationCommand { get; }

    /// <summary>
    /// The completed and cancelled status texts are optional and default to null; the result is a
    /// bool.
    /// </summary>
    Task<bool> TryRunOperation(
        string initialStatus,
        Func<IScriptPropertyEditorOperationContext, Task> operation,
        string completedStatus = null,
        string cancelledStatus = null);
}
