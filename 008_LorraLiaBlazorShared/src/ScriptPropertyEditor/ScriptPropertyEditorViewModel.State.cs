using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public sealed partial class ScriptPropertyEditorViewModel
{
    private readonly IFluentLog logger;
    private readonly KeyValuePair<string, ScriptPropertyEditorStoredScript> script;
    private readonly IAuraScript originalScript;
    private readonly IAuraScript currentScript;
    private readonly string currentApplicationPath = AppContext.BaseDirectory;
    private ScriptPropertyEditorTabKind selectedTab;
    private CancellationTokenSource operationCancellation;

    /// <summary>
    /// Opens the editor on a stored script (key and stored entry) or, with an edit session, on the copy
    /// being edited; the stored entry may be null.
    /// </summary>
    public ScriptPropertyEditorViewModel(
        string scriptKey,
        ScriptPropertyEditorStoredScript storedScript,
        IAuraScript originalScript,
        ScriptPropertyEditorEditSession editSession,
        IScriptPropertyEditorOverviewTabViewModel overviewTab,
        IScriptPropertyEditorNugetTabViewModel nugetTab,
        IScriptPropertyEditorReferencesTabViewModel referencesTab,
        IScriptPropertyEditorEmbeddedResourcesTabViewModel embeddedResourcesTab)
    {
        logger = Log;
        script = new KeyValuePair<string, ScriptPropertyEditorStoredScript>(scriptKey, storedScript);
        this.originalScript = originalScript;
        EditSession = editSession;
        currentScript = editSession?.Script;
        OverviewTab = overviewTab;
        NugetTab = nugetTab;
        ReferencesTab = referencesTab;
        EmbeddedResourcesTab = embeddedResourcesTab;
        CloseCommand = CommandWrapper.Create(() => CloseController?.Close());
        CancelOperationCommand = CommandWrapper.Create(() => operationCancellation?.Cancel());
    }

    public ScriptPropertyEditorEditSession EditSession { get; }

    /// <summary>
    /// How the references tab looks for the assemblies in the application folder that can be added.
    /// </summary>
    public EnumerationOptions ReferenceProbingOptions { get; init; } = new();

    /// <summary>
    /// Runs one operation at a time: false when another one runs, when it is cancelled (CancelOperationCommand)
    /// or when it fails; the status text follows its reports and ends with the completed/cancelled text.
    /// </summary>
    public async Task<bool> TryRunOperation(
        string initialStatus,
        Func<IScriptPropertyEditorOperationContext, Task> operation,
        string completedStatus = null,
        string cancelledStatus = null)
    {
        if (IsOperationRunning)
        {
            logger.Warn($"Operation \"{initialStatus}\" is not started, \"{OperationStatusText}\" is still running");
            return false;
        }

        using var cancellation = new CancellationTokenSource();
        operationCancellation = cancellation;
        SetOperationState(true, initialStatus);
        try
        {
            await operation(new OperationContext(this, cancellation.Token));
            SetOperationState(false, completedStatus);
            return true;
        }
        catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
        {
            logger.Info($"Operation \"{initialStatus}\" is cancelled");
            SetOperationState(false, cancelledStatus);
            return false;
        }
        catch (Exception e)
        {
            logger.Warn($"Operation \"{initialStatus}\" failed", e);
            SetOperationState(false, e.Message);
            return false;
        }
        finally
        {
            operationCancellation = null;
        }
    }

    private void SetOperationState(bool isRunning, string statusText)
    {
        IsOperationRunning = isRunning;
        OperationStatusText = statusText;
        RaisePropertyChanged(nameof(IsOperationRunning));
        RaisePropertyChanged(nameof(OperationStatusText));
    }

    private sealed class OperationContext : IScriptPropertyEditorOperationContext
    {
        private readonly ScriptPropertyEditorViewModel owner;

        public OperationContext(ScriptPropertyEditorViewModel owner, CancellationToken cancellationToken)
        {
            this.owner = owner;
            CancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken { get; }

        public void ReportStatus(string status)
        {
            owner.OperationStatusText = status;
            owner.RaisePropertyChanged(nameof(OperationStatusText));
        }

        public void ThrowIfCancellationRequested()
        {
            CancellationToken.ThrowIfCancellationRequested();
        }
    }
}

/// <summary>
/// The version of a script is the stamp of its latest change.
/// </summary>
internal static class ScriptPropertyEditorScriptExtensions
{
    extension(IAuraScript script)
    {
        public VersionStamp Version => script.Manager.ChangedAt;
    }
}
