/*
 * Holds the state shared by every script kind and runs its compile-then-execute cycle. Execute
 * asks the subclass to compile, stores the composed code, asks the subclass for an executor, and
 * moves State from Compiling to Idle or to Failed. Diagnostics written during a run are buffered
 * and copied into the compilation log only when the run ends, after any exception message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using LorraLia.CsScriptAuras.Services;
using LorraLia.Shared;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Scripting
{
    internal abstract partial class ScriptBase<TExecutor> : DisposableReactiveObject, IScriptReference, INotifyPropertyChanged, ICanSetContext
        where TExecutor : ICancellableExecutor
    {
        /// <summary>
        /// Writable backing list for CompilationLog; Execute clears it at the start of each run, so
        /// the log shows only the latest attempt.
        /// </summary>
        private readonly SourceList<string> compilationLogSource = new SourceList<string>();
        private readonly ObservableAsPropertyHelper<TExecutor> scriptExecutor;
        private IAuraContext context;
        private string fullScriptCode;
        private ReadOnlyObservableCollection<IAuraViewModel> linkedAuras;
        private string sourceCode;
        private ScriptState state;
        private readonly ReadOnlyObservableCollection<string> compilationLog;
        private readonly ReadOnlyObservableCollection<IScriptReference> scriptReferences;

        /// <summary>
        /// Execute always calls CompileScript and then ExecuteScript, and passes the same
        /// diagnostics log to both; ExecuteScript receives exactly the definition that
        /// CompileScript returned.
        /// </summary>
        protected abstract Task<ScriptDefinition> CompileScript(IFluentLog log);
        protected abstract Task<TExecutor> ExecuteScript(ScriptDefinition definition, IFluentLog log);

        private static readonly IFluentLog Log = typeof(ScriptBase<TExecutor>).PrepareLogger();

        public TExecutor ScriptExecutor => scriptExecutor.Value;

        public ScriptState State
        {
            get => state;
            private set => this.RaiseAndSetIfChanged(ref state, value);
        }

        public ReadOnlyObservableCollection<IAuraViewModel> LinkedAuras
        {
            get { return linkedAuras; } 
            set { this.RaiseAndSetIfChanged(ref linkedAuras, value); }
        }

        public IAuraContext Context
        {
            get { return context; }
            set { this.RaiseAndSetIfChanged(ref context, value); }
        }

        public ReadOnlyObservableCollection<string> CompilationLog => compilationLog;

        [AuraProperty]
        public string SourceCode
        {
            get { return sourceCode; } 
            set { this.RaiseAndSetIfChanged(ref sourceCode, value); }
        }

        public string FullScriptCode
        {
            get { return fullScriptCode; } 
            private set { this.RaiseAndSetIfChanged(ref fullScriptCode, value); }
        }
        
        /// <summary>
        /// Falls back to the context's type name when the context has no name, so a context named
        /// "Foo" gives "Script Foo". With a null context both parts are null, and the interpolation
        /// yields an empty string.
        /// </summary>
        public string ScriptName => string.IsNullOrEmpty(Context?.Name) ? $"{Context?.GetType()}" : $"Script {Context?.Name}";
        public ReadOnlyObservableCollection<IScriptReference> ScriptReferences => scriptReferences;

        /// <summary>
        /// On any exception this returns the default of TExecutor instead of throwing, so callers
        /// must expect no usable executor after a failure.
        /// </summary>
        private async Task<TExecutor> Execute(Unit unit)
        {
            var diagnostics = new SourceList<string>();
            // Diagnostics go to a local list rather than straight into compilationLogSource, so
            // they land after the clear and after any exception message.
            var diagnosticsLog = Log.CreateChildCollectionLogWriter(diagnostics);
            compilationLogSource.Clear();
            try
            {
                State = ScriptState.Compiling;
                var csScriptAura = await CompileScript(diagnosticsLog);
                // FullScriptCode is set before the executor is created, so the composed code stays
                // visible even if that later step fails.
                FullScriptCode = csScriptAura.ScriptCode;

                var executionResult = await ExecuteScript(csScriptAura, diagnosticsLog);
                State = ScriptState.Idle;
                return executionResult;
            }
            catch (Exception exception)
            {
                Log.Warn("Failed to execute CS script", exception);
                compilationLogSource.Add($"Caught exception: {exception.Message}");
                State = ScriptState.Failed;
                return default;
            }
            finally
            {
                // This runs on both success and failure, so the log always ends with what
                // compilation and executor creation wrote.
                compilationLogSource.AddRange(diagnostics.Items);
            }
        }
    }
}
