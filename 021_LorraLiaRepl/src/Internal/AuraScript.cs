using System.Collections.Immutable;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using LorraLia.Repl.Mutations;
using LorraLia.Repl.Nuget;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.Services;
using LorraLia.Repl.Visitors;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Internal;

/// <summary>
/// One script in a workspace as two projects: the script itself (a submission, one document) and its container, a
/// library with the script's other files that the script references. Visitors take part in every step: before
/// compilation, on the emitted bytes, on save and load. Compiled states are kept, loaded and run by the manager.
/// </summary>
internal sealed class AuraScript : DisposableReactiveObjectWithLogger, IAuraScriptEx
{
    /// <summary>
    /// Assemblies every script compiles against: the runtime's core and the facades code is usually compiled against.
    /// </summary>
    private static readonly string[] DefaultAssemblyNames =
    {
        "System.Runtime",
        "netstandard",
        "System.Collections",
        "System.Linq",
        "System.Console",
        "System.Threading.Tasks",
    };

    private readonly ISubject<Unit> whenDisposed = new ReplaySubject<Unit>(1);
    private readonly INuGetResolver nugetResolver;
    private readonly string uniqueAssemblyId = Guid.NewGuid().ToString("N")[..8];
    private readonly GlobalImportsVisitor importsVisitor;

    public AuraScript(
        AuraScriptArgs args,
        IAuraScriptWorkspaceStateSerializer workspaceStateSerializer,
        INuGetResolver nugetResolver,
        IMetadataReferencesCache metadataReferencesCache)
    {
        this.nugetResolver = nugetResolver;
        Workspace = args.Workspace ?? new ReactiveWorkspace().AddTo(Anchors);
        HostObjectType = args.HostObjectType;
        var projectName = string.IsNullOrEmpty(args.ProjectName) ? "Script" : args.ProjectName;
        ScriptProjectId = args.ProjectId is { } projectGuid ? ProjectId.CreateFromSerialized(projectGuid, projectName) : ProjectId.CreateNewId(projectName);
        ContainerProjectId = ProjectId.CreateNewId(ScriptSolutionExtensions.GetContainerProjectName(projectName));
        ScriptDocumentId = DocumentId.CreateNewId(ScriptProjectId, AuraScriptSerializerVisitor.ScriptFileName);
        Projects = ImmutableArray.Create(ScriptProjectId, ContainerProjectId);
        MutationManager = new AuraScriptMutationManager().AddTo(Anchors);
        MetadataReferences = metadataReferencesCache.Resolve(DefaultAssemblies(HostObjectType)).Distinct().ToImmutableArray();

        var solution = Workspace.CurrentSolution
            .AddProject(ProjectInfo.Create(
                ContainerProjectId,
                VersionStamp.Create(),
                ScriptSolutionExtensions.GetContainerProjectName(projectName),
                ScriptSolutionExtensions.GetContainerProjectName(projectName),
                LanguageNames.CSharp,
                compilationOptions: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true, nullableContextOptions: NullableContextOptions.Disable),
                parseOptions: new CSharpParseOptions(LanguageVersion.Latest, DocumentationMode.Parse, SourceCodeKind.Regular),
                metadataReferences: MetadataReferences))
            .AddProject(ProjectInfo.Create(
                ScriptProjectId,
                VersionStamp.Create(),
                projectName,
                projectName,
                LanguageNames.CSharp,
                compilationOptions: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true, nullableContextOptions: NullableContextOptions.Disable)
                    .WithMetadataReferenceResolver(new AuraScriptMetadataReferenceResolver(this)),
                parseOptions: new CSharpParseOptions(LanguageVersion.Latest, DocumentationMode.Parse, SourceCodeKind.Script),
                projectReferences: new[] { new ProjectReference(ContainerProjectId) },
                metadataReferences: MetadataReferences,
                isSubmission: true,
                hostObjectType: HostObjectType))
            .AddDocument(DocumentInfo.Create(
                ScriptDocumentId,
                AuraScriptSerializerVisitor.ScriptFileName,
                sourceCodeKind: SourceCodeKind.Script,
                loader: TextLoader.From(TextAndVersion.Create(SourceText.From(string.Empty), VersionStamp.Create())),
                filePath: AuraScriptSerializerVisitor.ScriptFileName))
            .WithScriptProjectName(projectName, ScriptProjectId, uniqueAssemblyId)
            .WithContainerProjectName(projectName, ContainerProjectId, uniqueAssemblyId);
        Workspace.SetCurrentSolutionEx(solution);

        importsVisitor = new GlobalImportsVisitor(ScriptProjectId, ContainerProjectId);
        AddVisitors(
            importsVisitor,
            new EnsureNonEmptyScriptVisitor(ScriptDocumentId),
            new AssemblyReferencesScriptVisitor(ScriptDocumentId, ContainerProjectId, metadataReferencesCache),
            new FileReferencesScriptVisitor(ScriptDocumentId, ContainerProjectId, metadataReferencesCache),
            new NugetScriptVisitor(ScriptDocumentId, ContainerProjectId, nugetResolver, metadataReferencesCache),
            new RazorVisitor(importsVisitor, metadataReferencesCache),
            new AuraScriptSerializerVisitor(ScriptDocumentId, ContainerProjectId, args, uniqueAssemblyId),
            new SourceTextEncodingVisitor(),
            new StampWorkspaceVersionVisitor());

        Manager = new AuraScriptManager(this, workspaceStateSerializer).AddTo(Anchors);
        // A file of the script's projects added, renamed or removed (the generated `_…` ones aside) is a change of
        // Projects, raised as the change is made (so within a load, not after it).
        Workspace.RegisterWorkspaceChangedImmediateHandler(x =>
        {
            if (!Files(x.OldSolution).SequenceEqual(Files(x.NewSolution)))
            {
                RaisePropertyChanged(nameof(Projects));
            }
        }).AddTo(Anchors);

        Disposable.Create(() =>
        {
            foreach (var visitor in Visitors)
            {
                visitor.WhenDisposed(this);
                visitor.Dispose();
            }

            whenDisposed.OnNext(Unit.Default);
            whenDisposed.OnCompleted();
        }).AddTo(Anchors);
    }

    private IEnumerable<(DocumentId, string)> Files(Solution solution) => Projects.Select(solution.GetProject).Where(x => x != null)
        .SelectMany(x => x.Documents.Concat<TextDocument>(x.AdditionalDocuments)).Where(x => !x.Name.Contains('_')).Select(x => (x.Id, x.Name));

    public SourceText SourceCode
    {
        get => Workspace.CurrentSolution.GetDocumentOrThrow(ScriptDocumentId).GetTextSynchronously();
        set
        {
            Workspace.SetCurrentSolutionEx(Workspace.CurrentSolution.WithDocumentText(ScriptDocumentId, value ?? SourceText.From(string.Empty)));
            RaisePropertyChanged();
        }
    }

    public IAuraScriptManager Manager { get; }

    public IAuraScriptMutationManager MutationManager { get; }

    public ReactiveWorkspace Workspace { get; }

    public Type HostObjectType { get; }

    public Lazy<object> Host { get; set => RaiseAndSetIfChanged(ref field, value); }

    public string Title => Workspace.CurrentSolution.GetProject(ScriptProjectId)?.Name ?? ScriptProjectId.ToString();

    public DocumentId ScriptDocumentId { get; }

    public ProjectId ScriptProjectId { get; }

    public ProjectId ContainerProjectId { get; }

    public ImmutableArray<ProjectId> Projects { get; }

    public ImmutableArray<MetadataReference> MetadataReferences { get; private set; }

    public ImmutableArray<CsharpPackageReference> PackageReferences { get; private set => RaiseAndSetIfChanged(ref field, value); } = ImmutableArray<CsharpPackageReference>.Empty;

    public ImmutableArray<string> Imports => importsVisitor.GetImports(Workspace.CurrentSolution);

    public ImmutableArray<IAuraScriptVisitor> Visitors { get; private set; } = ImmutableArray<IAuraScriptVisitor>.Empty;

    public IObservable<Unit> WhenDisposed => whenDisposed;

    public void AddVisitors(params IAuraScriptVisitor[] visitors)
    {
        var solution = Workspace.CurrentSolution;
        foreach (var visitor in visitors)
        {
            Visitors = Visitors.Add(visitor);
            visitor.WhenAdded(this);
            solution = visitor.OneTimeSetup(solution);
        }

        Workspace.SetCurrentSolutionEx(solution);
    }

    public void AddAssemblies(params Assembly[] assemblies)
    {
        var references = assemblies
            .Where(x => !x.IsDynamic)
            .Select(MetadataReferencesFactory.CreateMetadataReference)
            .Where(x => !MetadataReferences.Contains(x))
            .ToImmutableArray();
        MetadataReferences = MetadataReferences.AddRange(references);
        var solution = Workspace.CurrentSolution;
        foreach (var projectId in Projects)
        {
            solution = solution.AddMetadataReferences(projectId, references);
        }

        Workspace.SetCurrentSolutionEx(solution);
    }

    public void AddPackageReferences(params CsharpPackageReference[] packageReferences)
    {
        PackageReferences = PackageReferences.AddRange(packageReferences.Except(PackageReferences));
    }

    public void RemovePackageReferences(params CsharpPackageReference[] packageReferences)
    {
        PackageReferences = PackageReferences.RemoveRange(packageReferences);
    }

    public void AddImports(params string[] imports)
    {
        var allImports = Imports.AddRange(imports).Distinct().ToImmutableArray();
        Workspace.SetCurrentSolutionEx(importsVisitor.SetImports(Workspace.CurrentSolution, allImports));
    }

    public void SetProjectName(string projectName)
    {
        Workspace.SetCurrentSolutionEx(Workspace.CurrentSolution
            .WithScriptProjectName(projectName, ScriptProjectId, uniqueAssemblyId)
            .WithContainerProjectName(projectName, ContainerProjectId, uniqueAssemblyId));
        RaisePropertyChanged(nameof(Title));
    }

    public async Task<ImmutableArray<Diagnostic>> GetDiagnostics(CancellationToken cancellationToken = default)
    {
        var solution = await PrepareForCompilation(cancellationToken).ConfigureAwait(false);
        var result = ImmutableArray.CreateBuilder<Diagnostic>();
        foreach (var project in solution.GetRequiredProject(ScriptProjectId).GetProjectWithDependencies())
        {
            var compilation = await project.GetRequiredCompilationAsync(cancellationToken).ConfigureAwait(false);
            result.AddRange(compilation.GetDiagnostics(cancellationToken).Where(x => x.Severity != DiagnosticSeverity.Hidden));
        }

        return result.ToImmutable();
    }

    public async Task<ImmutableArray<MetadataReference>> ResolveReferences(CancellationToken cancellationToken = default)
    {
        var solution = await PrepareForCompilation(cancellationToken).ConfigureAwait(false);
        return solution.GetRequiredProject(ScriptProjectId)
            .GetProjectWithDependencies()
            .SelectMany(x => x.MetadataReferences)
            .Distinct()
            .ToImmutableArray();
    }

    public Task<ImmutableArray<CsharpPackageReference>> GetReferences()
    {
        return Manager.GetReferences();
    }

    public Task<Solution> GetCurrentSolution(CancellationToken cancellationToken = default)
    {
        return MutationManager.GetMutatedSolution(Workspace.CurrentSolution, cancellationToken);
    }

    public async Task<FileInfo> SaveToFileSystem(DirectoryInfo targetDir, CancellationToken cancellationToken = default)
    {
        var solution = await GetCurrentSolution(cancellationToken).ConfigureAwait(false);
        foreach (var visitor in OrderedVisitors())
        {
            solution = await visitor.SaveToFileSystemAsync(solution, targetDir).ConfigureAwait(false);
        }

        return new FileInfo(Path.Combine(targetDir.FullName, solution.GetRequiredProject(ScriptProjectId).Name + ".sln"));
    }

    public async Task LoadFromFileSystem(FileInfo solutionFile, CancellationToken cancellationToken = default)
    {
        var solution = Workspace.CurrentSolution;
        foreach (var visitor in OrderedVisitors())
        {
            solution = await visitor.LoadFromFileSystemAsync(solution, solutionFile).ConfigureAwait(false);
        }

        Workspace.SetCurrentSolutionEx(solution);
        if (Manager.CompileOnLoad)
        {
            await Manager.GetOrCompile(cancellationToken).ConfigureAwait(false);
        }
    }

    public Task<AuraScriptState<object>> RunAsync(object hostObject = null, CancellationToken cancellationToken = default)
    {
        return Manager.RunAsync(hostObject, cancellationToken);
    }

    public async Task<(CompiledScriptData Compiled, Solution Solution)> Compile(CancellationToken cancellationToken)
    {
        var solution = await PrepareForCompilation(cancellationToken).ConfigureAwait(false);
        var scriptProject = solution.GetRequiredProject(ScriptProjectId);
        var projects = ImmutableDictionary.CreateBuilder<ProjectId, ProjectCompilationData>();
        // dependencies first, so each project is emitted after the ones it references
        foreach (var project in scriptProject.GetProjectWithDependencies().Reverse())
        {
            projects[project.Id] = await EmitProject(project, cancellationToken).ConfigureAwait(false);
        }

        var compiled = new CompiledScriptData
        {
            CompiledAt = DateTimeOffset.Now,
            Projects = projects.ToImmutable(),
            ScriptProjectId = ScriptProjectId,
            ContainerProjectId = ContainerProjectId,
            PackageReferences = PackageReferences,
        };
        return (compiled, solution);
    }

    public async Task<ImmutableArray<PortableExecutableReference>> RestorePackages(ImmutableArray<CsharpPackageReference> packageReferences)
    {
        var result = ImmutableArray.CreateBuilder<PortableExecutableReference>();
        foreach (var packageReference in packageReferences.IsDefault ? ImmutableArray<CsharpPackageReference>.Empty : packageReferences)
        {
            result.AddRange(await nugetResolver.ResolveReferences(packageReference).ConfigureAwait(false));
        }

        return result.ToImmutable();
    }

    public override string ToString() => $"Script {Title}";

    /// <summary>
    /// The solution compilation starts from: the workspace's, with the registered mutations and every visitor's
    /// changes before compilation.
    /// </summary>
    private async Task<Solution> PrepareForCompilation(CancellationToken cancellationToken)
    {
        var solution = await GetCurrentSolution(cancellationToken).ConfigureAwait(false);
        foreach (var visitor in OrderedVisitors())
        {
            cancellationToken.ThrowIfCancellationRequested();
            solution = await visitor.BeforeCompilationAsync(solution).ConfigureAwait(false);
        }

        return solution;
    }

    private async Task<ProjectCompilationData> EmitProject(Project project, CancellationToken cancellationToken)
    {
        var compilation = await project.GetRequiredCompilationAsync(cancellationToken).ConfigureAwait(false);
        var resources = ImmutableArray.CreateBuilder<ResourceDescription>();
        foreach (var visitor in OrderedVisitors())
        {
            resources.AddRange(await visitor.PrepareEmbeddedResources(project).ConfigureAwait(false));
        }

        using var peStream = new MemoryStream();
        using var pdbStream = new MemoryStream();
        var emitResult = compilation.Emit(peStream, pdbStream, manifestResources: resources.ToImmutable(), cancellationToken: cancellationToken);
        if (!emitResult.Success)
        {
            var errors = emitResult.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error).ToImmutableArray();
            throw new CompilationErrorException($"Failed to compile project {project.Name}: {string.Join(Environment.NewLine, errors)}", errors);
        }

        var assemblyBytes = peStream.ToArray();
        foreach (var visitor in OrderedVisitors())
        {
            assemblyBytes = await visitor.ProcessAssemblyBytes(assemblyBytes).ConfigureAwait(false);
        }

        var scriptClass = compilation.ScriptClass;
        return new ProjectCompilationData
        {
            ProjectId = project.Id,
            ProjectName = project.Name,
            ProjectDependentVersion = await project.GetDependentVersionAsync(cancellationToken).ConfigureAwait(false),
            AssemblyData = new CompiledAssemblyData
            {
                AssemblyName = compilation.AssemblyName,
                EntryPointTypeName = scriptClass?.MetadataName ?? string.Empty,
                EntryPointMethodName = scriptClass != null ? "<Initialize>" : string.Empty,
                AssemblyData = assemblyBytes,
                PdbData = pdbStream.ToArray(),
            }
        };
    }

    private IEnumerable<IAuraScriptVisitor> OrderedVisitors() => Visitors.OrderByDescending(x => x.Priority);

    private static IReadOnlyList<Assembly> DefaultAssemblies(Type hostObjectType)
    {
        var assemblies = new List<Assembly> { typeof(object).Assembly };
        foreach (var name in DefaultAssemblyNames)
        {
            if (ReplHelper.TryToLoadAssembly(System.Runtime.Loader.AssemblyLoadContext.Default, name, out var assembly))
            {
                assemblies.Add(assembly);
            }
        }

        if (hostObjectType != null)
        {
            assemblies.Add(hostObjectType.Assembly);
        }

        return assemblies.Distinct().ToArray();
    }
}
