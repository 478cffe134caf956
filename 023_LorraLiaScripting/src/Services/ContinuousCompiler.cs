using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Repl;
using LorraLia.Scripting.Scaffolding;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Services;

/// <summary>
/// Compiles its project (IReplProject.Compile) each time the project's files change, unless paused or live
/// compilation is off, and on Recompile. A successful result is loaded into an assembly load context of its own,
/// which is unloaded when the next one is loaded or the compiler is disposed.
/// </summary>
public sealed class ContinuousCompiler : DisposableReactiveObjectWithLogger, IContinuousCompiler
{
    private readonly Subject<(CompileToAssemblyResult scriptResult, Assembly assembly)> compile = new();
    private readonly SourceList<CompilationDiagnostic> diagnostics = new();
    private readonly SerialDisposable loadContext = new();
    private readonly SemaphoreSlim compileGate = new(1, 1);
    private int pauseCount;
    private bool isBusy;
    private ScriptState state;
    private CompileToAssemblyResult compilationResult;
    private bool liveCompilationIsEnabled = true;

    public ContinuousCompiler(IReplProject project)
    {
        Project = project;
        Diagnostics = diagnostics.AsObservableList().AddTo(Anchors);
        diagnostics.AddTo(Anchors);
        loadContext.AddTo(Anchors);
        compile.AddTo(Anchors);

        project.Files.Connect()
            .Where(_ => LiveCompilationIsEnabled && !IsPaused)
            .Select(_ => Observable.FromAsync(Recompile).Catch<Unit, Exception>(e =>
            {
                Log.Warn("Compilation has failed", e);
                return Observable.Empty<Unit>();
            }))
            .Concat()
            .Subscribe()
            .AddTo(Anchors);
    }

    public IReplProject Project { get; }

    public bool IsBusy
    {
        get => isBusy;
        private set => RaiseAndSetIfChanged(ref isBusy, value);
    }

    public bool IsPaused => Volatile.Read(ref pauseCount) > 0;

    public ScriptState State
    {
        get => state;
        private set => RaiseAndSetIfChanged(ref state, value);
    }

    public CompileToAssemblyResult CompilationResult
    {
        get => compilationResult;
        private set => RaiseAndSetIfChanged(ref compilationResult, value);
    }

    public IObservable<(CompileToAssemblyResult scriptResult, Assembly assembly)> Compile => compile;

    public IObservableList<CompilationDiagnostic> Diagnostics { get; }

    public bool LiveCompilationIsEnabled
    {
        get => liveCompilationIsEnabled;
        set => RaiseAndSetIfChanged(ref liveCompilationIsEnabled, value);
    }

    public IDisposable Pause()
    {
        if (Interlocked.Increment(ref pauseCount) == 1)
        {
            RaisePropertyChanged(nameof(IsPaused));
        }

        return Disposable.Create(() =>
        {
            if (Interlocked.Decrement(ref pauseCount) == 0)
            {
                RaisePropertyChanged(nameof(IsPaused));
            }
        });
    }

    /// <summary>
    /// One compilation at a time; the assembly is null when the result has errors. A compiler that throws leaves the
    /// state NotReady.
    /// </summary>
    public async Task Recompile()
    {
        await compileGate.WaitAsync().ConfigureAwait(false);
        try
        {
            IsBusy = true;
            State = ScriptState.Compiling;
            var result = await Project.Compile().ConfigureAwait(false);
            CompilationResult = result;
            diagnostics.Edit(x =>
            {
                x.Clear();
                x.AddRange(result.Diagnostics);
            });

            Assembly assembly = null;
            if (result.AssemblyBytes != null)
            {
                var context = new AssemblyLoadContext($"{Project.Name}#{result.Revision}", isCollectible: true);
                assembly = context.LoadFromStream(new MemoryStream(result.AssemblyBytes));
                loadContext.Disposable = Disposable.Create(context.Unload);
            }

            State = assembly != null ? ScriptState.ReadyToRun : ScriptState.NotReady;
            Log.Debug($"Compiled revision {result.Revision}: {result.Diagnostics.Count} diagnostic(s), errors: {result.Diagnostics.Any(x => x.Severity == DiagnosticSeverity.Error)}");
            compile.OnNext((result, assembly));
        }
        finally
        {
            if (State == ScriptState.Compiling)
            {
                State = ScriptState.NotReady;
            }

            IsBusy = false;
            compileGate.Release();
        }
    }
}
