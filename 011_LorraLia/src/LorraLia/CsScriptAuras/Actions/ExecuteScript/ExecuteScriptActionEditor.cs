/*
 * Editor view-model for a script-running action. It mirrors the edited action's source code,
 * variables and logs into bindable properties, and reports syntax diagnostics with line numbers
 * relative to the user's code. The constructor wires subscriptions, all added to SerialDisposable,
 * that follow whatever Source is currently assigned. RecompileCommand runs RecompileCurrent, which
 * refills compilationLog. That log is merged with the action's compilation log and executor output
 * into ScriptLog. Source-code edits reset the script after a throttled pause.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using Diagnostic = Microsoft.CodeAnalysis.Diagnostic;
using Microsoft.CodeAnalysis.CSharp;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using ReactiveUI;
using Unity;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed class ExecuteScriptActionEditor : AuraPropertiesEditorBase<ExecuteScriptAction>
    {
        /// <summary>
        /// Quiet period after the last source edit before the script is reset, so a burst of typing
        /// causes a single reset.
        /// </summary>
        private static readonly TimeSpan ScriptLogUpdateThrottlingDelay = TimeSpan.FromMilliseconds(500);

        private readonly ObservableAsPropertyHelper<ReadOnlyObservableCollection<KeyValuePair<string, string>>> auraVariables;
        /// <summary>
        /// Editor-side diagnostics, cleared at the start of every recompile; in ScriptLog they
        /// appear after Source.CompilationLog and before executor output.
        /// </summary>
        private readonly SourceListEx<string> compilationLog = new();

        public ExecuteScriptActionEditor(
            IAuraListStateEvaluatorEditor auraListSelector,
            [Dependency(WellKnownSchedulers.UI)] IScheduler uiScheduler)
        {
            RecompileCommand = CommandWrapper.Create(async () => await RecompileCurrent(Source.SourceCode, Source.FullScriptCode));

            // Each new AuraVariables cache gets a fresh bound collection, and Switch disposes the
            // previous binding so only the current cache is shown; null values display as
            // "(null)".
            this.WhenAnyValue(x => x.Source.AuraVariables)
                .Select(cache => Observable.Create<ReadOnlyObservableCollection<KeyValuePair<string, string>>>(observer =>
                {
                    var anchors = new CompositeDisposable();
                    cache.Connect()
                        .Transform(axa => new KeyValuePair<string, string>(axa.Key, axa.Value == null ? "(null)" : axa.Value.ToString()))
                        .ObserveOn(uiScheduler)
                        .Bind(out var variables)
                        .Subscribe()
                        .AddTo(anchors);
                    // Bind has already assigned variables during subscription, so the collection
                    // can be emitted at once; disposing anchors tears the binding down.
                    observer.OnNext(variables);
                    return anchors;
                }))
                .Switch()
                .ToPropertyEx(this, x => x.AuraVariables, out auraVariables)
                .AddTo(SerialDisposable);

            AuraListSelector = auraListSelector;

            // Keeps the list selector editing the same action as this editor.
            this.WhenAnyValue(x => x.Source)
                .Subscribe(x => ((IAuraPropertiesEditor) auraListSelector).Source = x)
                .AddTo(SerialDisposable);

            this.WhenAnyValue(x => x.Source.SourceCode)
                .Subscribe(x => LiveSourceCode = x)
                .AddTo(SerialDisposable);

            // Editor text flows back into Source.SourceCode only while a Source is assigned.
            this.WhenAnyValue(x => x.LiveSourceCode)
                .Where(x => Source is {})
                .Subscribe(code => Source.SourceCode = LiveSourceCode)
                .AddTo(SerialDisposable);

            // Any of the three triggers rebuilds ScriptLog from scratch; the reason text is not
            // used afterwards, null parts are skipped and empty lines are dropped.
            Observable.Merge(
                    this.WhenAnyValue(x => x.Source.CompilationLog)
                        .Select(x => x != null ? x.ToObservableChangeSet().ToUnit() : Observable.Return(Unit.Default))
                        .Switch()
                        .Select(x => "Compilation log changed"),
                    compilationLog.Connect().Select(x => "Editor log changed"),
                    this.WhenAnyValue(x => x.Source.ScriptExecutor.Output).Select(x => "Script output changed"))
                .Select(reason => new IEnumerable<string>[] {Source?.CompilationLog, compilationLog.Items, new[] {Source?.ScriptExecutor?.Output}}.Where(x => x != null))
                .Select(x => x.SelectMany(lines => lines).Where(line => !string.IsNullOrEmpty(line)))
                .Select(x => string.Join(Environment.NewLine, x))
                .Subscribe(x => ScriptLog = x)
                .AddTo(SerialDisposable);

            // With edits at 0, 200 and 400 ms, one value fires at about 900 ms; Skip(1) drops the
            // first throttled value, so only later edits call ResetScript.
            Observable.Merge(this.WhenAnyValue(x => x.Source.SourceCode)).ToUnit()
                .Throttle(ScriptLogUpdateThrottlingDelay)
                .ObserveOn(uiScheduler)
                .Skip(1)
                .Subscribe(() => Source.ResetScript())
                .AddTo(SerialDisposable);
        }

        public string LiveSourceCode { get; [UsedImplicitly] private set; }

        public ReadOnlyObservableCollection<KeyValuePair<string, string>> AuraVariables => auraVariables.Value;

        public CommandWrapper RecompileCommand { get; }

        public IAuraListStateEvaluatorEditor AuraListSelector { get; }

        public bool ExpandEditor { get; set; }

        public bool ShowFullScript { get; [UsedImplicitly] private set; }

        public string ScriptLog { get; [UsedImplicitly] private set; }

        private async Task RecompileCurrent(string userCode, string fullScriptToCompile)
        {
            // Disposed when the method exits, including the early returns.
            using var timer = new BenchmarkTimer("Compilation", Log);
            compilationLog.Clear();
            if (string.IsNullOrEmpty(userCode) || string.IsNullOrEmpty(fullScriptToCompile))
            {
                return;
            }

            // Ordinal search for the user code inside the combined script; if it is absent,
            // nothing is reported beyond the cleared log.
            var userCodeStart = fullScriptToCompile.IndexOf(userCode, StringComparison.Ordinal);
            if (userCodeStart < 0)
            {
                return;   
            }
            compilationLog.Add("Combined Script Code Diagnostic (will go away once it compiles):");
            // Counts line breaks before the user code: a prefix "a\r\nb\r\n" (on Windows) splits
            // into three parts, so startLine is 2, the zero-based line where user code begins.
            var startLine = fullScriptToCompile.Substring(0, userCodeStart)
                .Split(Environment.NewLine, StringSplitOptions.None)
                .Length - 1;

            Log.Debug(() => $"Compiling script for the second time to parse syntax errors (user script length {userCode.Length}, combined length {Source?.FullScriptCode?.Length})");
            // ParseText reports syntax diagnostics only, not semantic ones.
            var allErrors = CSharpSyntaxTree
                .ParseText(fullScriptToCompile)
                .GetDiagnostics()
                .ToArray();
            
            // Severity >= Warning keeps warnings and errors and drops hidden and info diagnostics.
            var errorList = allErrors
                .Where(x => x.Severity >= DiagnosticSeverity.Warning)
                .Where(x => x.Location.Kind == LocationKind.SourceFile && x.Location.IsInSource)
                .ToArray();

            foreach (var line in EnumerateErrorsWithLineNumbers(errorList, startLine))
            {
                this.compilationLog.Add(line);
            }

            this.compilationLog.Add($"Finished compilation in {timer.Elapsed.TotalMilliseconds:F0}ms");
        }

        private static IEnumerable<string> EnumerateErrorsWithLineNumbers(IEnumerable<Diagnostic> errors, int baseLine)
        {
            var filteredErrors = errors
                .EmptyIfNull()
                .Where(x => x.Severity is DiagnosticSeverity.Error or DiagnosticSeverity.Warning)
                .Where(x => x.Location.Kind == LocationKind.SourceFile && x.Location.IsInSource);
            foreach (var error in filteredErrors)
            {
                var sb = new StringBuilder();
                sb.Append($" {error}");
                var lineSpan = error.Location.GetLineSpan();
                var errorPosition = lineSpan.StartLinePosition;

                var errorLine = errorPosition.Line - baseLine + 1;
                sb.Append($" (line {errorLine})");
                yield return sb.ToString();
            }
        }
    }
}
