/*
 * Shared base for compiled scripts: a derived class supplies how to compile the source and how to
 * load the result into an executor, and Init drives those two steps in order. Init disposes any
 * previous executor, compiles, stores the generated code in FullScriptCode, loads, and then
 * publishes the new executor after setting ReadyToRun. Compilation output is gathered into a
 * temporary list during the run and copied into the observable CompilationLog afterwards, on
 * success or failure. The settable properties raise change notifications, so bound views follow
 * state changes.
 */
using DynamicData;
using DynamicData.Binding;
using LorraLia.CsScriptAuras.Services;
using LorraLia.Shared;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Wpf.Scaffolding;
using PropertyBinder;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using LorraLia.Shared.Services;

namespace LorraLia.CsScriptAuras.Scripting;

internal abstract class ScriptBase<TScriptExecutor> :
    DisposableReactiveObject,
    IScript,
    ICanSetContext
    where TScriptExecutor : IScriptExecutor
{
    private static readonly Binder<ScriptBase<TScriptExecutor>> Binder = new();
    private static readonly IFluentLog Log = typeof(ScriptBase<TScriptExecutor>).PrepareLogger();

    private readonly SourceListEx<string> compilationLog = new();
    private readonly ISubject<string> internalCompilationLog;

    [UsedImplicitly]
    private TScriptExecutor scriptExecutor;
    [UsedImplicitly]
    private ScriptState state;
    [UsedImplicitly]
    private ScriptState compilationState;

    [UsedImplicitly]
    private ReadOnlyObservableCollection<IAuraViewModel> linkedAuras;
    [UsedImplicitly]
    private IAuraContext context;
    [UsedImplicitly]
    private readonly ReadOnlyObservableCollection<string> compilationLogReadonly;
    [UsedImplicitly]
    private string sourceCode;
    [UsedImplicitly]
    private string fullScriptCode;
    [UsedImplicitly]
    private readonly ReadOnlyObservableCollection<IScript> scriptReferencesReadonly;

    public void LogStateDiagnostics()
    {
        Log.Debug(() => $@"Component mouse over");

        // Pushes an empty string into the internal compilation log subject between the two debug
        // messages.
        internalCompilationLog.OnNext("");

        Log.Debug(() => $@"Component mouse over: leave");
    }
    
    public TScriptExecutor ScriptExecutor
    {
        get => scriptExecutor;
        private set => RaiseAndSetIfChanged(ref scriptExecutor, value);
    }

    public ScriptState State => state;

    public ScriptState CompilationState
    {
        get => compilationState;
        private set => RaiseAndSetIfChanged(ref compilationState, value);
    }

    public ReadOnlyObservableCollection<IAuraViewModel> LinkedAuras => linkedAuras;

    public IAuraContext Context => context;

    public ReadOnlyObservableCollection<string> CompilationLog => compilationLogReadonly;

    [AuraProperty]
    public string SourceCode => sourceCode;

    public string FullScriptCode
    {
        get => fullScriptCode;
        private set => RaiseAndSetIfChanged(ref fullScriptCode, value);
    }

    /// <summary>
    /// Uses a resource prefix followed by the context name when a name exists. A null Context or an
    /// empty name falls back to a second resource string.
    /// </summary>
    public string ScriptName => !string.IsNullOrEmpty(Context?.Name)
        ? StringResources.GetResourceString(39400) + Context?.Name
        : StringResources.GetResourceString(39419);

    public ReadOnlyObservableCollection<IScript> ScriptReferences => scriptReferencesReadonly;

    protected abstract Task<ScriptCompilationResult> CompileAsync(IFluentLog log);
    
    protected abstract Task<TScriptExecutor> LoadAsync(ScriptCompilationResult scriptCode, IFluentLog log);

    private async Task Init()
    {
        // The old executor is disposed and cleared before compiling, so during compilation and
        // after a failure ScriptExecutor stays at its default instead of pointing at a disposed
        // object.
        var previousExecutor = ScriptExecutor;
        if (previousExecutor != null)
        {
            previousExecutor.Dispose();
        }
        ScriptExecutor = default;

        // Log lines go to a fresh list first and reach CompilationLog only in the finally block,
        // so the visible log, cleared just below, gets each run's lines in one batch.
        var logCollection = new SourceListEx<string>();
        var logWriter = Log.CreateChildCollectionLogWriter(logCollection);
        compilationLog.Clear();

        try
        {
            CompilationState = ScriptState.Compiling;
            var scriptCode = await CompileAsync(logWriter);
            FullScriptCode = scriptCode.ScriptCode;
            var rebuiltScript = await LoadAsync(scriptCode, logWriter);

            CompilationState = ScriptState.ReadyToRun;
            ScriptExecutor = rebuiltScript;
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to compile/load script", e);
            CompilationState = ScriptState.NotReady;
            // Because finally runs after catch, this error summary comes before the compiler's own
            // lines in CompilationLog.
            compilationLog.Add($"Script compilation failed: {e.Message}");
        }
        finally
        {
            compilationLog.AddRange(logCollection.Items);
        }
    }
}
