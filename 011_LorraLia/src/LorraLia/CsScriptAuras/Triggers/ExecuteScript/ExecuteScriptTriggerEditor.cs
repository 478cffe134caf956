/*
 * Editor view model for a script-driven trigger. It keeps an editable copy of the user's source
 * code in two-way sync with the trigger, and it re-parses the assembled full script once that
 * script has stopped changing for half a second. It merges the trigger's compilation log, this
 * editor's own parse log and the script executor's output into one text block for the UI. The
 * trigger's variables are projected into a bindable key/value collection on the UI scheduler.
 * Every subscription is added to Disposable, so all of them end together with the editor.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Editing;
using DynamicData;
using DynamicData.Binding;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using Diagnostic = Microsoft.CodeAnalysis.Diagnostic;
using Microsoft.CodeAnalysis.CSharp;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using ReactiveUI;
using Unity;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript;

internal sealed class ExecuteScriptTriggerEditor : AuraPropertiesEditorBase<ExecuteScriptTrigger>
{
    /// <summary>
    /// Quiet period the full script must stay unchanged before it is parsed; edits arriving 100 ms
    /// apart produce a single parse 500 ms after the last one.
    /// </summary>
    private static readonly TimeSpan EvaluateDelay = TimeSpan.FromMilliseconds(500);
    
    private readonly ObservableAsPropertyHelper<ReadOnlyObservableCollection<KeyValuePair<string, string>>> auraVariables;
    /// <summary>
    /// Lines written by EvaluateCode; it is cleared at the start of each evaluation and merged into
    /// ScriptLog with the other sources.
    /// </summary>
    private readonly SourceListEx<string> compilationLog = new();
    
    private readonly CommandWrapper recompileCommand;

    /// <summary>
    /// Mirror of Source.SourceCode; the equality check in the setter stops the two sync
    /// subscriptions from echoing a value back and forth forever.
    /// </summary>
    private string liveSourceCode;
    private bool expandEditor;
    private bool showFullScript;
    private bool scrollOutputToEnd;
    private string scriptLog;

    public CommandWrapper RecompileCommand => recompileCommand;
    public IAuraListStateEvaluatorEditor AuraListSelector { get; }
    public CommandWrapper EvaluateTrigger { get; }

    public string LiveSourceCode
    {
        get => liveSourceCode;
        set
        {
            if (liveSourceCode == value) return;
            liveSourceCode = value;
            RaisePropertyChanged(nameof(LiveSourceCode));
        }
    }

    public bool ExpandEditor => expandEditor;

    public bool ShowFullScript
    {
        get => showFullScript;
        set
        {
            if (showFullScript == value) return;
            showFullScript = value;
            RaisePropertyChanged(nameof(ShowFullScript));
        }
    }
    
    public bool ScrollOutputToEnd => scrollOutputToEnd;

    public string ScriptLog
    {
        get => scriptLog;
        private set
        {
            if (scriptLog == value) return;
            scriptLog = value;
            RaisePropertyChanged(nameof(ScriptLog));
        }
    }
    
    public ReadOnlyObservableCollection<KeyValuePair<string, string>> AuraVariables => auraVariables.Value;

    /// <summary>
    /// Keeps only errors and warnings that sit in source text, and prints each one as " [line]
    /// diagnostic", with the line relative to the user's code rather than the full script.
    /// </summary>
    private static IEnumerable<string> PrintErrors(IEnumerable<Diagnostic> reportDiagnostic, int lineOffset)
    {
        var diagnostics = reportDiagnostic
            .EmptyIfNull()
            .Where(x => x.Severity == DiagnosticSeverity.Error || x.Severity == DiagnosticSeverity.Warning)
            .Where(x => x.Location.Kind == LocationKind.SourceFile && x.Location.IsInSource);
        foreach (var diagnostic in diagnostics)
        {
            var builder = new System.Text.StringBuilder();
            var lineSpan = diagnostic.Location.GetLineSpan();
            var linePosition = lineSpan.StartLinePosition;
            var line = linePosition.Line - lineOffset + 1;
                
            builder.Append($" [{line}]");
            builder.Append($" {diagnostic}");
            yield return builder.ToString();
        }
    }

    public ExecuteScriptTriggerEditor(
        IAuraListStateEvaluatorEditor auraEvaluatorEditor,
        IScheduler uiScheduler)
    {
        AuraListSelector = auraEvaluatorEditor;

        recompileCommand = CommandWrapper.Create(() => Source.RefreshScript());
        
        EvaluateTrigger = CommandWrapper.Create(() => Source.EvaluateScript());

        // Hands the trigger's condition to the aura list selector whenever Source or its Condition
        // changes.
        this.WhenAnyValue(x => x.Source.Condition)
            .Subscribe(x => ((IAuraPropertiesEditor)auraEvaluatorEditor).Source = x)
            .AddTo(Disposable);

        // Applied on the UI scheduler so the bound editor text is updated from that thread.
        this.WhenAnyValue(x => x.Source.SourceCode)
            .ObserveOn(uiScheduler)
            .Subscribe(x => LiveSourceCode = x)
            .AddTo(Disposable);

        // Writes edits back to the trigger; the Source null check covers the time before a trigger
        // is attached.
        this.WhenAnyValue(x => x.LiveSourceCode)
            .Where(x => Source != null)
            .Subscribe(x => Source.SourceCode = LiveSourceCode)
            .AddTo(Disposable);
        
        // Concat runs evaluations one at a time and in order; each evaluation reads the current
        // Source values, not the throttled value.
        this.WhenAnyValue(x => x.Source.FullScriptCode)
            .Throttle(EvaluateDelay)
            .Where(_ => Source != null)
            .Select(_ => Observable.FromAsync(async () => await EvaluateCode(Source.SourceCode, Source.FullScriptCode)))
            .Concat()
            .Subscribe()
            .AddTo(Disposable);
        
        // Switch drops the previous cache subscription whenever the Variables instance changes, so
        // only the current trigger's variables are shown.
        auraVariables = this.WhenAnyValue(x => x.Source.Variables)
            .Where(x => x != null)
            .Select(cache => Observable.Create<ReadOnlyObservableCollection<KeyValuePair<string, string>>>(
                observer =>
                {
                    var subscription = cache
                        .Connect()
                        .Transform(x => new KeyValuePair<string, string>(x.Key, x.Value?.ToString() ?? "null"))
                        .ObserveOn(uiScheduler)
                        .Bind(out var variables)
                        .Subscribe();
                    // The collection is emitted right away and then fills in as the cache reports
                    // changes.
                    observer.OnNext(variables);
                    return subscription;
                }))
            .Switch()
            .ToProperty(this, x => x.AuraVariables)
            .AddTo(Disposable);

        // A change in any of the three sources rebuilds the whole log. When CompilationLog is
        // null, Observable.Return emits once, so the log is still rebuilt.
        Observable.Merge(
                this.WhenAnyValue(x => x.Source.CompilationLog)
                    .Select(x => x != null ? x.ToObservableChangeSet().ToUnit() : Observable.Return(Unit.Default))
                    .Switch()
                    .Select(x => "SourceLog"),
                compilationLog.Connect()
                    .Select(x => "CompilationLog"),
                this.WhenAnyValue(x => x.Source.FullScriptCode)
                    .Select(x => "FullScriptCode"))
            .Select(_ => new IEnumerable<string>[]
            {
                Source?.CompilationLog,
                compilationLog.Items,
                new[] { Source?.ScriptExecutor?.Output },
            }.Where(x => x != null))
            .Select(x => x.SelectMany(y => y).Where(y => !string.IsNullOrEmpty(y)))
            .Select(x => string.Join(Environment.NewLine, x))
            .ObserveOn(uiScheduler)
            .Subscribe(x => ScriptLog = x)
            .AddTo(Disposable);
    }

    async Task EvaluateCode(string userCode, string fullScriptToCompile)
    {
        using var timer = new BenchmarkTimer("Compilation", Log);

            // Cleared before the early returns, so stale messages disappear even when nothing gets
            // parsed.
            SourceListEditConvenienceEx.Clear(compilationLog);
            
        if (string.IsNullOrEmpty(userCode) || string.IsNullOrEmpty(fullScriptToCompile))
        {
            return;
        }

        // Ordinal search for the user's code inside the full script; without a match there is no
        // way to map lines, so nothing is logged.
        var userScriptIndex = fullScriptToCompile.IndexOf(userCode, StringComparison.Ordinal);
        if (userScriptIndex < 0)
        {
            return;
        }
        compilationLog.Add("Compiling...");
        // Counts the lines before the user's code: the prefix "a" + NewLine + "b" + NewLine splits
        // into 3 parts, giving an offset of 2.
        var lineOffset = fullScriptToCompile.Substring(0, userScriptIndex).Split(Environment.NewLine).Length - 1;

        Log.Debug(() => $"Compiling user script of {Source}:\n{userCode}");

        // Only the syntax tree is parsed, so the diagnostics are syntax-level; no compilation is
        // created here.
        Diagnostic[] diagnostics = CSharpSyntaxTree
            .ParseText(fullScriptToCompile)
            .GetDiagnostics()
            .ToArray();
        
        // Severity >= Warning includes errors as well as warnings.
        var issues = diagnostics
            .Where(x => x.Severity >= DiagnosticSeverity.Warning)
            .Where(x => x.Location.Kind == LocationKind.SourceFile && x.Location.IsInSource)
            .ToArray();

        foreach (var msg in PrintErrors(issues, lineOffset))
        {
            compilationLog.Add(msg);
        }

        // Elapsed time is measured from the timer started at method entry.
        compilationLog.Add($"Done in {timer.Elapsed.TotalMilliseconds:f1} ms");
    }
}
