/*
 * Compiles user script source into an executor and publishes its progress and output as bindable
 * properties. A compile run disposes any previous executor, calls the abstract CompileAsync and
 * then CreateExecutorAsync, and only then installs the new executor and marks it ready to run. Log
 * output from each run is collected separately and copied into the shared compilation log when the
 * run ends, whether it succeeds, fails or is cancelled. Property setters raise change
 * notifications so a view can follow the state.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace LorraLia.CsScriptAuras.Scripting
{
    internal abstract partial class ScriptViewModel<TScriptExecutor> : DisposableReactiveObject, IUserScript, ICanSetContext
        where TScriptExecutor : IScriptExecutor
    {
        private static readonly Binder<ScriptViewModel<TScriptExecutor>> Binder = new();
        private static readonly IFluentLog Log = typeof(ScriptViewModel<TScriptExecutor>).PrepareLogger();
        /// <summary>
        /// Holds the log lines of the latest compilation only: it is cleared when a run starts and
        /// refilled in that run's finally block.
        /// </summary>
        private readonly SourceListEx<string> compilationLogSource = new();

        /// <summary>
        /// Receives a message each time WriteDebugLog is called.
        /// </summary>
        private readonly ISubject<string> tickSink = new Subject<string>();

        private TScriptExecutor scriptExecutor;
        private ScriptState state;
        private ScriptState compilationState;
        private ReadOnlyObservableCollection<IAura> linkedAuras;

        private IEyeContext context;

        public TScriptExecutor ScriptExecutor
        {
            get => scriptExecutor;
            private set
            {
                scriptExecutor = value;
                RaisePropertyChanged(nameof(ScriptExecutor));
            }
        }


        public ScriptState State
        {
            get => state;
            private set
            {
                // Skipping equal values keeps PropertyChanged from firing when the state is set
                // again unchanged.
                if (state == value)
                {
                    return;
                }

                state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public ScriptState CompilationState
        {
            get => compilationState;
            private set
            {
                if (compilationState == value)
                {
                    return;
                }

                compilationState = value;
                RaisePropertyChanged(nameof(CompilationState));
            }
        }

        public ReadOnlyObservableCollection<IAura> LinkedAuras
        {
            get => linkedAuras;
            set
            {
                // ReadOnlyObservableCollection does not override Equals, so this is a reference
                // check and a new wrapper over the same items still notifies.
                if (Equals(LinkedAuras, value))
                {
                    return;
                }

                linkedAuras = value;
                RaisePropertyChanged(nameof(LinkedAuras));
            }
        }

        public IEyeContext Context
        {
            get => context;
            set
            {
                if (Equals(context, value))
                {
                    return;
                }

                context = value;
                // ScriptName is computed from Context.Name, so its change is raised together with
                // Context.
                RaisePropertyChanged(nameof(ScriptName));
                RaisePropertyChanged(nameof(Context));
            }
        }

        public ReadOnlyObservableCollection<string> CompilationLog { get; }

        [AuraProperty] public string SourceCode { get; set; }

        public string FullScriptCode { get; private set; }

        /// <summary>
        /// For example, a context named "Main" gives "TScriptExecutor of Main", while a null
        /// context or an empty name gives plain "TScriptExecutor".
        /// </summary>
        public string ScriptName => Context?.Name switch
        {
            var name when !string.IsNullOrEmpty(name) => $"TScriptExecutor of {Context?.Name}",
            _ => "TScriptExecutor"
        };

        public ReadOnlyObservableCollection<IUserScript> ScriptReferences { get; }


        protected abstract Task<ScriptCompilationResult> CompileAsync(IFluentLog log);

        protected abstract Task<TScriptExecutor> CreateExecutorAsync(ScriptCompilationResult compiledAssembly, IFluentLog log);


        private async Task CompileScriptAsync(CancellationToken cancellationToken)
        {
            // Until a new executor is installed, ScriptExecutor stays default, both during
            // compilation and after a failure.
            ScriptExecutor?.Dispose();
            ScriptExecutor = default!;
            // Lines go to a private list first and reach compilationLogSource only in the finally
            // block, after any failure line added by the catch.
            var logItems = new SourceListEx<string>();
            var log = Log.CreateChildCollectionLogWriter(logItems);
            compilationLogSource.Clear();
            try
            {
                CompilationState = ScriptState.Compiling;
                var sourceCode = await CompileAsync(log);
                FullScriptCode = sourceCode.ScriptCode;

                var executor = await CreateExecutorAsync(sourceCode, log);
                // Cancellation is checked only after both awaits, so a superseded run still
                // compiles fully and then throws its executor away.
                if (cancellationToken.IsCancellationRequested)
                {
                    // A newer compilation (of the current source and context) replaced this one.
                    executor?.Dispose();
                    return;
                }

                // ScriptExecutor is assigned before ReadyToRun is raised, so a handler reacting to
                // the state change sees the new executor.
                ScriptExecutor = executor;
                CompilationState = ScriptState.ReadyToRun;
            }
            catch (Exception ex)
            {
                // An exception from either compile step ends here and leaves CompilationState at
                // NotReady with no executor.
                Log.Warn("Error during TScriptExecutor creation", ex);
                compilationLogSource.Add($"Compilation failed {ex.Message}");
                CompilationState = ScriptState.NotReady;
            }
            finally
            {
                // Also runs on the cancelled early return, so that run's log lines are appended as
                // well.
                compilationLogSource.AddRange(logItems.Items);
            }
        }


        public void WriteDebugLog()
        {
            Log.Debug(() => "Ticking");
            tickSink.OnNext("Accidential tick of finished script");
            Log.Debug(() => "Tick finished");
        }

        private TScriptExecutor GetScriptExecutor()
        {
            // Returns default while a compile is running or after a failed one.
            return ScriptExecutor;
        }
    }
}
