/*
 * Compiles one script on demand, loads every compiled project assembly into a new assembly load
 * context and caches the result as a workspace state record. Runs, saves and assembly lookups all
 * go through GetOrCompileState. It reuses the cached state while the workspace version matches, or
 * while no non-generated document of the script project or its referenced projects has a newer
 * text version. Otherwise it recompiles under a one-slot semaphore. Compiled data can be
 * serialized to a stream or file and later loaded back without compiling. Workspace events only
 * update version stamps, while a host change or disposal drops the cached state.
 */
using System.Collections.Immutable;
using System.IO;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using LorraLia.Repl.Services;
using LorraLia.Repl.Visitors;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using LorraLia.Repl.Scaffolding;
using ByteSizeLib;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Shared.Extensions;
using ReactiveUI;

namespace LorraLia.Repl.Internal;

internal sealed class AuraScriptManager : DisposableReactiveObjectWithLogger, IAuraScriptManager
{
    /// <summary>
    /// Persists only the CompiledScriptData part of a state; the load context, executor and file
    /// provider are rebuilt from it when loading.
    /// </summary>
    private readonly IAuraScriptWorkspaceStateSerializer workspaceStateSerializer;
    /// <summary>
    /// One-slot gate, so at most one CompileState runs at a time; callers that find a valid state
    /// never touch it.
    /// </summary>
    private readonly SemaphoreSlim compilationGate = new SemaphoreSlim(1);

    private sealed record ScriptWorkspaceState
    {
        public required DateTimeOffset CreatedAt { get; init; }
        public required int WorkspaceVersion { get; init; }
        public required VersionStamp DependentVersion { get; init; }
        public required CompiledScriptData CompilationData { get; init; }
        public required IAuraScriptExecutor<object> ScriptExecutor { get; init; }
        public required ScriptingAssemblyLoadContext AssemblyLoadContext { get; init; }
        public required IScriptFileProvider ScriptFileProvider { get; init; }
        public required ImmutableArray<PortableExecutableReference> PortableExecutableReferences { get; init; }
    }

    /// <summary>
    /// Null means not compiled yet, or cleared by a host change or by disposal; a non-null value
    /// may still be stale until RetrieveWorkspaceStateOrDefault checks it.
    /// </summary>
    private ScriptWorkspaceState? workspaceState;

    public AuraScriptManager(IAuraScript script, IAuraScriptWorkspaceStateSerializer workspaceStateSerializer)
    {
        this.workspaceStateSerializer = workspaceStateSerializer;
        Script = script;
        Log.Info($"Creating script manager");

        // CompiledAt and ChangedAt start as default stamps and are bumped once here.
        // DependentVersion is computed from the current solution and throws if the script project
        // is absent.
        CreatedAt = VersionStamp.Create();
        CompiledAt = CompiledAt.GetNewerVersion();
        ChangedAt = ChangedAt.GetNewerVersion();
        DependentVersion = ComputeDependentVersion(script.Workspace.CurrentSolution.GetProjectOrThrow(script.ScriptProjectId), CancellationToken.None);

        // The registration is disposed with Anchors, so events stop once the manager is disposed.
        script.Workspace.RegisterWorkspaceChangedHandler(HandleWorkspaceChanged).AddTo(Anchors);

        this.WhenAnyValue(x => x.Script.Host)
            .WithPrevious()
            .Subscribe(x =>
            {
                // The previous host is disposed only if its lazy value was ever created, so an
                // untouched host is not materialized just to be disposed.
                if (x.Previous?.IsValueCreated ?? false)
                {
                    using (Log.Indent($"Disposing host instance of script {script.Title}"))
                    {
                        x.Previous.Value.DisposeSafely();
                    }
                }

                // Clearing the state on any host change forces the next GetOrCompileState to
                // compile again.
                workspaceState = null;
            }).AddTo(Anchors);

        // Runs on disposal. The load contexts themselves are released through Anchors, where
        // SetWorkspaceState registers them.
        Disposable.Create(() =>
        {
            Visitors = ImmutableArray<IAuraScriptRuntimeVisitor>.Empty;
            workspaceState = null;
        }).AddTo(Anchors);
    }

    public IAuraScript Script { get; }

    public bool CompileOnLoad { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool PreserveBinaries { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// When true, RetrieveWorkspaceStateOrDefault returns any stored state without comparing
    /// workspace or document versions.
    /// </summary>
    public bool CompileOnce { get; set => RaiseAndSetIfChanged(ref field, value); }
    
    public VersionStamp CreatedAt { get; }

    /// <summary>
    /// Bumped by every SetWorkspaceState, including the version-only refresh inside
    /// RetrieveWorkspaceStateOrDefault.
    /// </summary>
    public VersionStamp CompiledAt { get; private set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Bumped on every workspace change event, whether or not the script's documents changed.
    /// </summary>
    public VersionStamp ChangedAt { get; private set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Latest text version of the script and its referenced projects, recomputed on each workspace
    /// change; a value newer than CompiledVersion means the next access will recompile.
    /// </summary>
    public VersionStamp DependentVersion { get; private set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Dependent version of the state stored last.
    /// </summary>
    public VersionStamp CompiledVersion { get; private set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Handed to the executor when a state is built, so visitors added later only take effect after
    /// the next compile or load.
    /// </summary>
    public ImmutableArray<IAuraScriptRuntimeVisitor> Visitors { get; private set => RaiseAndSetIfChanged(ref field, value); } = ImmutableArray<IAuraScriptRuntimeVisitor>.Empty;

    /// <summary>
    /// Not a plain read: it applies the full validity check and may store a refreshed copy of the
    /// state, or report false for a stale one.
    /// </summary>
    public bool IsCompiled()
    {
        return RetrieveWorkspaceStateOrDefault() != null;
    }

    public async Task<IScriptFileProvider> GetScriptFileProvider(CancellationToken cancellationToken = default)
    {
        var state = await GetOrCompileState(cancellationToken).ConfigureAwait(false);
        return state.ScriptFileProvider;
    }

    /// <summary>
    /// Host object and HostObjectType must be both set or both unset. For example, a script with no
    /// host type called with a host object throws ArgumentException before any compilation starts.
    /// </summary>
    public async Task<AuraScriptState<object>> RunAsync(object? hostObject = default, CancellationToken cancellationToken = default)
    {
        var hostObjectType = Script.HostObjectType;
        if (hostObjectType == default && hostObject != default)
        {
            throw new ArgumentException($"{nameof(hostObjectType)} is not set, yet host object was provided({hostObject.GetType()}): {hostObject}");
        }

        if (hostObjectType != default && hostObject == default)
        {
            throw new ArgumentException($"{nameof(hostObjectType)} is set to be {hostObjectType}, yet host object was not provided");
        }

        var state = await GetOrCompileState(cancellationToken).ConfigureAwait(false);
        try
        {
            // Compiles first if needed, then delegates execution to the executor of that state.
            return await state.ScriptExecutor.RunAsync(hostObject, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Never compiles. It returns false when no valid state exists or when serializing or logging
    /// throws. Reading outputStream.Length requires a stream that supports it; otherwise the
    /// exception lands in the catch.
    /// </summary>
    public bool TrySaveState(Stream outputStream, CancellationToken cancellationToken = default)
    {
        Log.Info($"Trying to save script state to output stream, isCompiled: {IsCompiled()}");
        var state = RetrieveWorkspaceStateOrDefault();
        if (state == null)
        {
            return false;
        }

        try
        {
            workspaceStateSerializer.SerializeToStream(state.CompilationData, outputStream);
            Log.Info($"Saved script state to output stream, length: {ByteSize.FromBytes(outputStream.Length)}");
            return true;
        }
        catch (Exception e)
        {
            Log.Warn("Failed to save script state to output stream", e);
            return false;
        }
    }
    
    /// <summary>
    /// Unlike TrySaveState, this compiles if needed and lets every exception propagate to the
    /// caller.
    /// </summary>
    public async Task SaveState(Stream outputStream, CancellationToken cancellationToken = default)
    {
        Log.Info($"Saving script state to output stream, isCompiled: {IsCompiled()}");
        var state = await GetOrCompileState(cancellationToken).ConfigureAwait(false);
        workspaceStateSerializer.SerializeToStream(state.CompilationData, outputStream);
        Log.Info($"Saved script state to output stream, length: {ByteSize.FromBytes(outputStream.Length)}");
    }

    public void AddVisitors(params IAuraScriptRuntimeVisitor[] visitors)
    {
        // Appends in the given order; duplicates are kept.
        Visitors = Visitors.AddRange(visitors);
    }

    /// <summary>
    /// Computes from the current solution on each call without touching the cached state; throws if
    /// the script project is not in the solution.
    /// </summary>
    public async Task<VersionStamp> GetDependentVersion(CancellationToken cancellationToken = default)
    {
        var script = Script;
        var scriptProject = script.Workspace.CurrentSolution.GetProjectOrThrow(script.ScriptProjectId);
        return ComputeDependentVersion(scriptProject, cancellationToken);
    }

    /// <summary>
    /// Returns the package references recorded in the compiled data, compiling first if no valid
    /// state exists.
    /// </summary>
    public async Task<ImmutableArray<CsharpPackageReference>> GetReferences(CancellationToken cancellationToken = default)
    {
        var state = await GetOrCompileState(cancellationToken).ConfigureAwait(false);
        return state.CompilationData.PackageReferences;
    }
    
    /// <summary>
    /// Returns the assembly of the container project, not the script project. It finds it by simple
    /// name among the assemblies loaded into the state's load context.
    /// </summary>
    public async Task<Assembly> GetOrCompile(CancellationToken cancellationToken = default)
    {
        var state = await GetOrCompileState(cancellationToken).ConfigureAwait(false);
        
        var containerProject = state.CompilationData.Projects[state.CompilationData.ContainerProjectId];
        var compiledAssemblyName = containerProject.AssemblyData.AssemblyName;
        if (string.IsNullOrEmpty(compiledAssemblyName))
        {
            throw new InvalidStateException($"Failed to get assembly name, data: {containerProject}");
        }
        
        // Matches on simple name only and takes the first hit.
        var assembly = state.AssemblyLoadContext.Assemblies.FirstOrDefault(x => x.GetName().Name == compiledAssemblyName);
        if (assembly == null)
        {
            throw new InvalidStateException($"Failed to get assembly via name {compiledAssemblyName} in {state.AssemblyLoadContext}");
        }

        return assembly;
    }
    
    public async Task<FileInfo> SaveState(DirectoryInfo targetDir, CancellationToken cancellationToken = default)
    {
        Log.Info($"Saving script state to {targetDir}, isCompiled: {IsCompiled()}");
        var state = await GetOrCompileState(cancellationToken).ConfigureAwait(false);
        
        var scriptProject = state.CompilationData.Projects[state.CompilationData.ScriptProjectId];
        // File name is project name, '#', workspace version. For example, project Script at
        // workspace version 7 gives Script#7.eaar; the version may come from a refreshed state
        // rather than the compile.
        var resultFilePath = targetDir.GetFileInfo($"{scriptProject.ProjectName}#{state.WorkspaceVersion}.eaar");
        workspaceStateSerializer.SerializeToFile(state.CompilationData, resultFilePath);
        
        Log.Info($"Saved script state to {resultFilePath.FullName} ({ByteSize.FromBytes(resultFilePath.Length)})");
        return resultFilePath;
    }

    public async Task LoadState(FileInfo stateFile, CancellationToken cancellationToken = default)
    {
        Log.Info($"Loading script state from {stateFile.FullName} ({ByteSize.FromBytes(stateFile.Length)})");
        // Deserializes synchronously, then shares the rest of the loading path with the stream
        // overload.
        var compiledScriptData = workspaceStateSerializer.DeserializeFromFile(stateFile);
        await LoadState(compiledScriptData, cancellationToken).ConfigureAwait(false);
    }

    public async Task LoadState(Stream inputStream, CancellationToken cancellationToken = default)
    {
        Log.Info($"Loading script state from stream ({ByteSize.FromBytes(inputStream.Length)})");
        var compiledScriptData = workspaceStateSerializer.DeserializeFromStream(inputStream);
        await LoadState(compiledScriptData, cancellationToken).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Rebuilds a state from deserialized data against the current solution without compiling.
    /// Packages listed in the data are restored first so their files can be probed by the new load
    /// context.
    /// </summary>
    private async Task LoadState(CompiledScriptData compiledScriptData, CancellationToken cancellationToken = default)
    {
        Log.Info($"Loading script state: {compiledScriptData}");
        
        var currentState = workspaceState;

        var script = Script as IAuraScriptEx;
        if (script == null) {
            throw new ArgumentException("Script is not a IAuraScriptEx");
        }

        var solution = script.Workspace.CurrentSolution;
        // Restored package references become extra probing paths for the new load context in
        // PrepareStateForExecution.
        var additionalReferences = await script.RestorePackages(compiledScriptData.PackageReferences).ConfigureAwait(false);
        var state = await PrepareStateForExecution(Log, solution, script.ScriptProjectId, additionalReferences, Visitors, compiledScriptData, cancellationToken).ConfigureAwait(false);
        SetWorkspaceState(state, currentState);

        // The re-read applies the normal validity rules, so it only fails if the stored state is
        // already stale when read back.
        if (RetrieveWorkspaceStateOrDefault() == default)
        {
            throw new InvalidOperationException($"Could not build the proper workspace state, please report this error.");
        }
        Log.Info($"Loaded script state");
    }

    /// <summary>
    /// Checks run in this order: no state, CompileOnce, same workspace version, project missing,
    /// newer document text. For example, a state built at workspace version 5 meets version 6
    /// caused by an unrelated edit. Its dependent version is not newer, so a copy carrying version
    /// 6 is stored and the next call takes the fast path.
    /// </summary>
    private ScriptWorkspaceState? RetrieveWorkspaceStateOrDefault()
    {
        var script = Script;
        var solution = script.Workspace.CurrentSolution;
        var state = workspaceState;
        if (state == default)
        {
            Log.Debug($"Detected that state is not set - script has not been compiled yet");
            return default;
        }

        if (CompileOnce)
        {
            return state;
        }
        
        if (state.WorkspaceVersion == solution.WorkspaceVersion)
        {
            return state;
        }
        
        var project = solution.GetProject(script.ScriptProjectId);
        if (project == null)
        {
            // A script project removed from the solution makes the state invalid, which leads
            // GetOrCompileState to compile again.
            return default;
        }
        
        var dependentVersion = ComputeDependentVersion(project, CancellationToken.None);
        // Only a strictly newer stamp invalidates; an equal stamp means no script-related text
        // changed since the state was built.
        if (dependentVersion.IsNewerThan(state.DependentVersion))
        {
            Log.Debug($"Detected that dependent version of project {project.Name} ({project.Id}) has changed, expected: {state.DependentVersion}, actual: {dependentVersion}");
            return default;
        }

        // The copy keeps the same load context, executor and compiled data; only the workspace
        // version moves forward.
        var newState = state with {WorkspaceVersion = solution.WorkspaceVersion};
        Log.Debug($"Detected that state has to be updated to point to latest Workspace version, expected: {state.WorkspaceVersion}, actual: {solution.WorkspaceVersion}");
        SetWorkspaceState(newState, state);

        return newState;
    }

    private async Task<ScriptWorkspaceState> GetOrCompileState(CancellationToken cancellationToken)
    {
        // Fast path without the lock: a still-valid state is returned immediately.
        var currentState = RetrieveWorkspaceStateOrDefault();
        if (currentState != default)
        {
            return currentState;
        }

        Log.Debug($"Workspace has changed, recompiling the script - taking the lock");
        using (await compilationGate.RentAsync().ConfigureAwait(false))
        {
            Log.Debug($"Compiling new state - lock is taken");

            // Compiles and loads a complete new state, then stores it while still holding the
            // gate.
            var state = await CompileState(cancellationToken).ConfigureAwait(false);
            SetWorkspaceState(state, currentState);
            
            // Re-reads through the validity check and throws if the freshly stored state already
            // counts as stale.
            var result = RetrieveWorkspaceStateOrDefault();
            if (result == default)
            {
                throw new InvalidOperationException($"Could not build the proper workspace state, please report this error.");
            }
            return result;
        }
    }

    /// <summary>
    /// Stores the state and ties its load context's lifetime to Anchors, so the context is disposed
    /// with the manager. It also publishes the compiled dependent version and bumps CompiledAt.
    /// </summary>
    private void SetWorkspaceState(ScriptWorkspaceState newState, ScriptWorkspaceState? oldState)
    {
        workspaceState = newState;
        workspaceState.AssemblyLoadContext.AddTo(Anchors);
        CompiledVersion = workspaceState.DependentVersion;
        CompiledAt = CompiledAt.GetNewerVersion();
    }

    /// <summary>
    /// Builds a runnable state from compiled data. It creates a new load context, registers probing
    /// paths, loads every compiled project's assembly and builds an executor from the script
    /// project's assembly data. It is static, so the result depends only on its arguments.
    /// </summary>
    private static async Task<ScriptWorkspaceState> PrepareStateForExecution(
        IFluentLog log, 
        Solution solution, 
        ProjectId scriptProjectId, 
        ImmutableArray<PortableExecutableReference> additionalReferences,
        ImmutableArray<IAuraScriptRuntimeVisitor> runtimeVisitors,
        CompiledScriptData compiledData,
        CancellationToken cancellationToken)
    {
        var workspaceVersion = solution.WorkspaceVersion;
        var scriptProject = solution.GetRequiredProject(scriptProjectId);

        using var sw = new BenchmarkTimer(log, $"Script {scriptProject.Name} #{workspaceVersion}").WithLogLevel(FluentLogLevel.Info).WithLoggingOnDisposal();
        // The context name combines project name and workspace version; for example, project Foo
        // at version 3 gives Foo_context_3. Collectibility comes from AuraScriptArgs.
        var assemblyLoadContext = new ScriptingAssemblyLoadContext($"{scriptProject.Name}_context_{workspaceVersion}", AuraScriptArgs.IsCollectibleAssemblyLoadContext);
        // Probing paths are registered before any assembly loads, so dependencies of the compiled
        // assemblies can be resolved from the referenced files.
        RegisterAdditionalPathsFromPEReferences(log, scriptProject, additionalReferences, assemblyLoadContext);
        
        // Enumerating the async iterator to completion is what performs the loads, in the order of
        // compiledData.Projects.Values, before the executor is created.
        var mainRuntimeReferences = await PrepareForExecution(log, compiledData.Projects.Values, assemblyLoadContext, cancellationToken).ToImmutableArrayAsync(cancellationToken).ConfigureAwait(false);
        sw.Step($"Dependencies({assemblyLoadContext.Assemblies.Count()} assemblies) loaded into context {assemblyLoadContext}");
        
        var scriptProjectData = compiledData.Projects[compiledData.ScriptProjectId];
        // The file provider is built from the live project in the given solution, not from the
        // compiled data.
        var fileProvider = RoslynFileProvider.FromProject(scriptProject);
        
        var result = new ScriptWorkspaceState()
        {
            CreatedAt = DateTimeOffset.Now,
            WorkspaceVersion = workspaceVersion,
            DependentVersion = ComputeDependentVersion(scriptProject, cancellationToken),
            CompilationData = compiledData,
            ScriptFileProvider = fileProvider,
            ScriptExecutor = new CompiledCsharpScriptExecutor<object>(log, runtimeVisitors, assemblyLoadContext, scriptProjectData.AssemblyData),
            PortableExecutableReferences = mainRuntimeReferences.ToImmutableArray(),
            AssemblyLoadContext = assemblyLoadContext,
        };
        
        sw.Step($"Workspace script: {result}");
        return result;
    }
    
    private static void RegisterAdditionalPathsFromPEReferences(IFluentLog log, Project scriptProject, ImmutableArray<PortableExecutableReference> additionalReferences, ScriptingAssemblyLoadContext assemblyLoadContext)
    {
        // Collects file paths of PE references from the project and its dependencies plus the
        // extra references. Entries without a path are dropped, and duplicates are removed
        // ignoring case.
        var dllPaths = scriptProject
            .GetProjectWithDependencies()
            .SelectMany(x => x.MetadataReferences)
            .OfType<PortableExecutableReference>()
            .Concat(additionalReferences)
            .Where(x => !string.IsNullOrEmpty(x.FilePath))
            .Select(x => x.FilePath)
            .Where(x => !string.IsNullOrEmpty(x))
            .ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);
        
        // Keeps only paths whose file exists; an exception while checking is logged and the path
        // is skipped rather than aborting the build.
        var foldersToProbe = dllPaths
            .Where(x =>
            {
                try
                {
                    return File.Exists(x);
                }
                catch (Exception e)
                {
                    log.Warn($"DLL path probing caused an exception, path: {x}", e);
                    return false;
                }
            })
            .ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);
        log.Debug($"Detected {dllPaths.Count} DLL path(s), valid(=dir exists): {foldersToProbe.Count}");

        foreach (var sanitizedPath in foldersToProbe)
        {
            // Each referenced file itself is registered with the load context.
            assemblyLoadContext.AddAdditionalPath(new FileInfo(sanitizedPath));
        }
    }

    /// <summary>
    /// Returns the newest text version among the project's non-generated documents and,
    /// recursively, among those of referenced projects in the same solution. For example, document
    /// stamps A &lt; B here and C &gt; B in a referenced project give C. A project with no
    /// documents or references gives the default stamp.
    /// </summary>
    private static VersionStamp ComputeDependentVersion(Project project, CancellationToken cancellationToken)
    {
        var latest = default(VersionStamp);
        foreach (var documentState in project.EnumerateTextDocuments())
        {
            // only consider real document
            if (!documentState.IsGeneratedFile())
            {
                var version = documentState.GetTextVersionSynchronously(cancellationToken);
                if (version.IsNewerThan(latest))
                {
                    latest = version;
                }
            }
        }

        foreach (var dependentProject in project.ProjectReferences)
        {
            // Checked once per referenced project; document reads also receive the token.
            cancellationToken.ThrowIfCancellationRequested();

            // References to projects absent from the solution are skipped rather than failing.
            if (project.Solution.ContainsProject(dependentProject.ProjectId))
            {
                var version = ComputeDependentVersion(project.Solution.GetProjectOrThrow(dependentProject.ProjectId), cancellationToken);
                if (version.IsNewerThan(latest))
                {
                    latest = version;
                }
            }
        }

        return latest;
    }
    
    /// <summary>
    /// Lazy async iterator: nothing is loaded until it is enumerated, and each step loads one
    /// project's assembly, then yields a metadata reference created from that loaded assembly.
    /// </summary>
    private static async IAsyncEnumerable<PortableExecutableReference> PrepareForExecution(
        IFluentLog log, 
        IEnumerable<ProjectCompilationData> compiledProjects,
        ScriptingAssemblyLoadContext assemblyLoadContext,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        foreach (var projectCompilation in compiledProjects)
        {
            var sublog = log.WithSuffix($"{projectCompilation.ProjectId}");
            sublog.Debug($"Loading assembly into ALC {assemblyLoadContext}: {projectCompilation.ProjectName}");
            PortableExecutableReference? resultReference = null;
            {
                var assembly = await LoadAssemblyIntoContext(log, projectCompilation.AssemblyData, assemblyLoadContext).ConfigureAwait(false);
                sublog.Debug($"Loaded assembly into ALC: {new {assembly.FullName, assembly.Location, assembly.IsCollectible, assembly.IsDynamic}}");
                
                var assemblyName = assembly.GetName();
                var alc = assemblyLoadContext;
                alc.TryResolve(assemblyName, out var loadedAssembly);
                // The factory result is cast to a PE reference, so a different reference type
                // fails here with an InvalidCastException.
                var peReference = (PortableExecutableReference?) MetadataReferencesFactory.CreateMetadataReference(assembly);
                sublog.Debug($"Created PE reference, assembly: {assembly}, reference: {peReference}");
                resultReference = peReference;
            }

            yield return resultReference;
        }
    }
    
    private static void PreJITMethods(Assembly assembly)
    {
        var types = assembly.GetTypes();
        foreach (var type in types)
        {
            foreach (var method in type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic)) {
                if (method.IsAbstract || method.ContainsGenericParameters)
                {
                    continue;
                }

                RuntimeHelpers.PrepareMethod(method.MethodHandle);
            }
        }
    }
    
    /// <summary>
    /// Loads from in-memory bytes rather than from a file path; symbols are passed only when the
    /// PDB bytes are non-empty.
    /// </summary>
    private static async Task<Assembly> LoadAssemblyIntoContext(IFluentLog log, CompiledAssemblyData compiledAssemblyData, AssemblyLoadContext assemblyLoadContext)
    {
        {
            log.Debug($"Loading assembly from stream into context(code: {ByteSize.FromBytes(compiledAssemblyData.AssemblyData.Length)}, pdb: {ByteSize.FromBytes(compiledAssemblyData.PdbData.Length)}): {assemblyLoadContext}");
            using var memCode = new MemoryStream(compiledAssemblyData.AssemblyData);

            var result = compiledAssemblyData.PdbData.Length > 0 ? 
                assemblyLoadContext.LoadFromStream(memCode, new MemoryStream(compiledAssemblyData.PdbData)) : 
                assemblyLoadContext.LoadFromStream(memCode);

            log.Debug($"Loaded assembly {result} into context: {assemblyLoadContext}");
            return result;
        }
    }

    /// <summary>
    /// Compiles through the script, which also returns the solution it compiled against. That
    /// solution is passed on so the stored versions match the compiled sources rather than any
    /// later workspace edits.
    /// </summary>
    private async Task<ScriptWorkspaceState> CompileState(CancellationToken cancellationToken)
    {
        // Throws ArgumentException when the script lacks the extended interface needed for
        // compiling and package restore.
        var script = Script as IAuraScriptEx;
        if (script == null) {
            throw new ArgumentException("Script is not a IAuraScriptEx");
        }
        var (compiled, solution) = await script.Compile(cancellationToken).ConfigureAwait(false);
        var packageReferences = await script.RestorePackages(compiled.PackageReferences).ConfigureAwait(false);
        
        return await PrepareStateForExecution(Log, solution, script.ScriptProjectId, packageReferences, Visitors, compiled, cancellationToken).ConfigureAwait(false);
    }

    private string GetDebuggerDisplay()
    {
        return Script.ToString();
    }

    /// <summary>
    /// Only updates ChangedAt and DependentVersion and logs; it never drops the cached state,
    /// because staleness is decided lazily in RetrieveWorkspaceStateOrDefault. It throws if the new
    /// solution lacks the script project.
    /// </summary>
    private void HandleWorkspaceChanged(WorkspaceChangeEventArgs x)
    {
        var changeKind = $"{(x.Kind, x.ProjectId, x.DocumentId)} (old:  v{x.OldSolution.WorkspaceVersion}, new: v{x.NewSolution.WorkspaceVersion})";
        var previousState = workspaceState;
        ChangedAt = ChangedAt.GetNewerVersion();
        var dependentVersion = ComputeDependentVersion(x.NewSolution.GetProjectOrThrow(Script.ScriptProjectId), CancellationToken.None);
        DependentVersion = dependentVersion;
        if (previousState != default)
        {
            var compiledDependantVersion = previousState.DependentVersion;
            if (dependentVersion.IsNewerThan(compiledDependantVersion))
            {
                Log.Debug($"Detected that actual state version is newer than compiled one, change: {changeKind}, actual: {dependentVersion}, state: {compiledDependantVersion}");
            }
        }
    }
}
