/*
 * Builds a script's executor in two steps that subclasses supply, compiling the code and then
 * loading an executor from the result, and shows the outcome to the UI through change-notifying
 * properties. PrepareScript drives both steps, disposes any previous executor, moves
 * CompilationState through its values and fills a compilation log that stays visible after success
 * or failure. Log lines written during a run are kept in a local list and added to the shared log
 * only at the end. A separate completion entry type puts a chosen name into the script editor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using CSScripting;
using DynamicData;
using DynamicData.Binding;
using LorraLia.CsScriptAuras.Services;
using LorraLia.Shared;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;
using Unity;

namespace LorraLia.CsScriptAuras.Scripting;

/// <summary>
/// Base view model for one script; subclasses decide how code is compiled and how an executor of
/// TScriptExecutor is loaded from that compilation.
/// </summary>
internal abstract class ScriptViewModelBase<TScriptExecutor> : DisposableReactiveObject, IScriptReference, INotifyPropertyChanged,
    ICanSetContext where TScriptExecutor : IScriptExecutor
{
    private static readonly Binder<ScriptViewModelBase<TScriptExecutor>> Binder;

    private static readonly IFluentLog Log;

    private readonly SourceListEx<string> compilationLogSource;

    private readonly ISubject<string> statusSubject;

    /// <summary>
    /// Stays default while a compile is running or after a failed one; it is assigned only after
    /// loading succeeds.
    /// </summary>
    private TScriptExecutor scriptExecutor;

    private ScriptState state;

    private ScriptState compilationState;

    private ReadOnlyObservableCollection<IAuraViewModel> linkedAuras;

    private IAuraContext context;

    private readonly ReadOnlyObservableCollection<string> compilationLog;

    private string sourceCode;

    private string fullScriptCode;

    private readonly ReadOnlyObservableCollection<IScriptReference> scriptReferences;

    public TScriptExecutor ScriptExecutor
    {
        get => scriptExecutor;
        private set
        {
            // Skips the change notification when the same executor is assigned again.
            if (!Equals(scriptExecutor, value))
            {
                scriptExecutor = value;
                RaisePropertyChanged("ScriptExecutor");
            }
        }
    }

    public ScriptState State => state;

    public ScriptState CompilationState
    {
        get => compilationState;
        private set
        {
            if (!Equals(compilationState, value))
            {
                compilationState = value;
                RaisePropertyChanged("CompilationState");
            }
        }
    }

    public ReadOnlyObservableCollection<IAuraViewModel> LinkedAuras => linkedAuras;

    public IAuraContext Context => context;

    public ReadOnlyObservableCollection<string> CompilationLog => compilationLog;

    [AuraProperty]
    public string SourceCode => sourceCode;

    public string FullScriptCode
    {
        get => fullScriptCode;
        private set
        {
            // Ordinal comparison, so a difference in any single character raises the notification.
            if (!string.Equals(fullScriptCode, value, StringComparison.Ordinal))
            {
                fullScriptCode = value;
                RaisePropertyChanged("FullScriptCode");
            }
        }
    }

    public string ScriptName
    {
        get
        {
            // A null Context also lands in the fallback branch, because Context?.Name is then
            // null.
            if (!string.IsNullOrEmpty(Context?.Name))
            {
                return StringResolver.GetString(7872) + Context?.Name;
            }

            return StringResolver.GetString(7889);
        }
    }

    public ReadOnlyObservableCollection<IScriptReference> ScriptReferences => scriptReferences;

    public async Task PrepareScript()
    {
        // The old executor is disposed and the property cleared before compiling, so observers
        // never hold a disposed executor during the rebuild.
        var previousExecutor = ScriptExecutor;
        if (previousExecutor != null)
        {
            previousExecutor.Dispose();
        }
        ScriptExecutor = default;
        // The child log writes into this local list rather than the shared log; its entries are
        // merged in the finally block.
        var list = new SourceListEx<string>();
        var log = Log.CreateChildCollectionLogWriter(list);
        SourceListEditConvenienceEx.Clear(compilationLogSource);
        try
        {
            CompilationState = ScriptState.Compiling;
            var compilationResult = await CompileAsync(log);
            // Set before loading, so the generated code is visible even if LoadExecutorAsync
            // throws.
            FullScriptCode = compilationResult.ScriptCode;
            var executor = await LoadExecutorAsync(compilationResult, log);
            // The state reads ReadyToRun before the executor is published.
            CompilationState = ScriptState.ReadyToRun;
            ScriptExecutor = executor;
        }
        catch (Exception e)
        {
            // Catches failures from both steps; the error line is added here, before the buffered
            // entries, so it ends up first in the log.
            Log.Warn(StringResolver.GetString(7837), e);
            SourceListEditConvenienceEx.Add(compilationLogSource, StringResolver.GetString(7846) + e.Message);
            CompilationState = ScriptState.NotReady;
        }
        finally
        {
            // Runs on success and on failure, so the buffered entries always reach the visible
            // log; after a failure with three buffered lines the log holds the error line and then
            // those three.
            SourceListEditConvenienceEx.AddRange(compilationLogSource, list.Items);
        }
    }

    /// <summary>
    /// Must return a result whose ScriptCode holds the full code; the log passed in is the buffered
    /// child log.
    /// </summary>
    protected abstract Task<CompilationResult> CompileAsync(IFluentLog log);

    /// <summary>
    /// Gets the result of CompileAsync; an exception here leaves CompilationState at NotReady.
    /// </summary>
    protected abstract Task<TScriptExecutor> LoadExecutorAsync(CompilationResult compilationResult, IFluentLog log);
    
    private static ReadOnlyObservableCollection<IAuraViewModel> EnsureAuraList(ReadOnlyObservableCollection<IAuraViewModel> linkedAuras)
    {
        // A null list becomes an empty read-only collection, so callers can always enumerate.
        return linkedAuras ?? new ReadOnlyObservableCollection<IAuraViewModel>(new ObservableCollection<IAuraViewModel>());
    }

    private static IObservable<IChangeSet<IAuraViewModel>> ToAuraChangeSet(ReadOnlyObservableCollection<IAuraViewModel> auras)
    {
        return ObservableCollectionEx.ToObservableChangeSet(auras);
    }

    private static string DescribePropertyValue(PropertyValue<IScriptReference, string> triggerAction)
    {
        return StringResolver.GetString(7858);
    }

    private static string DescribeChangeSet(IChangeSet<IScriptReference> script)
    {
        return StringResolver.GetString(6481);
    }

    private static string DescribeString(string logMessages)
    {
        return StringResolver.GetString(6517);
    }

    public void LogCompilationState()
    {
        // Pushes one status message to statusSubject between two deferred debug entries.
        Log.Debug(() => StringResolver.GetString(6403));
        ((IObserver<string>)statusSubject).OnNext(StringResolver.GetString(7934));
        Log.Debug(() => StringResolver.GetString(6442));
    }

    private TScriptExecutor GetScriptExecutor()
    {
        return ScriptExecutor;
    }
}

/// <summary>
/// Completion entry for the script editor; Image and Priority are never assigned here, so
/// they keep their defaults.
/// </summary>
internal sealed class ScriptCompletionData : ICompletionData
{
    private readonly ImageSource image;

    private readonly string text;

    private readonly object content;

    private readonly object description;

    private readonly double priority;

    public ScriptCompletionData(string name)
    {
        // Text and Content are both the name; the description is a resource prefix followed by the
        // name.
        text = name;
        content = name;
        description = StringResolver.GetString(6538) + name;
    }

    public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
    {
        // Replaces the segment the user has typed with the full Text.
        textArea.Document.Replace(completionSegment, Text);
    }

    public ImageSource Image => image;

    public string Text => text;

    public object Content => content;

    public object Description => description;

    public double Priority => priority;

    private bool Equals(ScriptCompletionData other)
    {
        // Two entries are equal when their Text matches by ordinal comparison, whatever their
        // description.
        return Text == other.Text;
    }

    public override bool Equals(object obj)
    {
        return ReferenceEquals(this, obj) || obj is ScriptCompletionData other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Matches Equals by hashing Text only; a null Text hashes to 0.
        return Text?.GetHashCode() ?? 0;
    }
}
