using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Text;
using DynamicData;
using LorraLia.Repl.Services;
using LorraLia.Repl.Visitors;
using LorraLia.Repl.Weavers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

/// <summary>
/// Workspace side of the project: its files, usings and references make an in-memory Roslyn project that is rebuilt
/// after each change and compiled into assembly bytes, which the weavers then process in order.
/// </summary>
public sealed partial class ReplProject
{
    private readonly AdhocWorkspace workspace = new();
    private readonly SourceList<CsharpPackageReference> packageReferences = new();
    private readonly IObservableList<MetadataReference> referencesList;
    private readonly IObservableList<Assembly> assemblyReferencesList;
    private Lazy<Project> inMemoryProject;
    private Lazy<Document> csharpImportsDocument;
    private long mutableRevision;

    public ReplProject(string name)
    {
        Name = name;
        ProjectId = ProjectId.CreateNewId(name);
        referencesList = References.Connect().RemoveKey().AsObservableList().AddTo(Anchors);
        assemblyReferencesList = AssemblyReferences.Connect().RemoveKey().AsObservableList().AddTo(Anchors);
        Anchors.Add(workspace);
        Anchors.Add(packageReferences);
        ResetProject();

        Files.Connect().Subscribe(_ => ResetProject()).AddTo(Anchors);
        GlobalUsing.Connect().Subscribe(_ => ResetProject()).AddTo(Anchors);
        References.Connect().Subscribe(_ => ResetProject()).AddTo(Anchors);
        AssemblyReferences.Connect().Subscribe(_ => ResetProject()).AddTo(Anchors);
    }

    public bool AddNotifyPropertyChanged { get; set; }

    IObservableCache<CodeFile, DocumentId> IReplProject.Files => Files;

    IObservableCache<string, string> IReplProject.GlobalUsing => GlobalUsing;

    IObservableList<MetadataReference> IReplProject.References => referencesList;

    IObservableList<Assembly> IReplProject.AssemblyReferences => assemblyReferencesList;

    public IObservableList<CsharpPackageReference> PackageReferences => packageReferences;

    IObservableList<IReplAssemblyWeaver> IReplProject.Weavers => Weavers;

    public void AddOrUpdate(params CodeFile[] codeFiles)
    {
        Files.AddOrUpdate(codeFiles);
    }

    public void AddOrUpdate(CodeFile codeFile)
    {
        Files.AddOrUpdate(codeFile);
    }

    /// <summary>
    /// A file at a path already in the project keeps its document id; a new path gets a new document.
    /// </summary>
    public CodeFile AddOrUpdate(string path, string content)
    {
        var existing = Files.Items.FirstOrDefault(x => string.Equals(x.Path, path, StringComparison.OrdinalIgnoreCase));
        var documentId = existing?.DocumentId ?? DocumentId.CreateNewId(ProjectId, path);
        return AddOrUpdate(documentId, path, content);
    }

    public CodeFile AddOrUpdate(DocumentId documentId, string content)
    {
        var existing = Files.Lookup(documentId);
        if (!existing.HasValue)
        {
            throw new ArgumentException($"Document {documentId} is not in project {Name}");
        }

        return AddOrUpdate(documentId, existing.Value.Path, content);
    }

    public void AddWeaver(IReplAssemblyWeaver weaver)
    {
        Weavers.Add(weaver);
    }

    public void AddGlobalUsing(params string[] @namespace)
    {
        GlobalUsing.AddOrUpdate(@namespace);
    }

    public void AddAssemblies(params Assembly[] assemblies)
    {
        AssemblyReferences.AddOrUpdate(assemblies.Where(x => !x.IsDynamic && !string.IsNullOrEmpty(x.Location)));
    }

    public void AddPackageReferences(params CsharpPackageReference[] packages)
    {
        packageReferences.AddRange(packages.Except(packageReferences.Items));
    }

    public void RemovePackageReferences(params CsharpPackageReference[] packages)
    {
        packageReferences.RemoveMany(packages);
    }

    public bool Remove(DocumentId documentId)
    {
        var existing = Files.Lookup(documentId);
        Files.RemoveKey(documentId);
        return existing.HasValue;
    }

    public bool Remove(CodeFile codeFile)
    {
        return Remove(codeFile.DocumentId);
    }

    public void Remove(params CodeFile[] codeFiles)
    {
        Files.Remove(codeFiles);
    }

    public Task<CompileToAssemblyResult> Compile() => Compile(CancellationToken.None);

    /// <summary>
    /// Compiles the current files, .razor components turned into C# first (RazorVisitor, the global usings as their
    /// imports); assembly bytes are null when the compilation has errors.
    /// </summary>
    public async Task<CompileToAssemblyResult> Compile(CancellationToken cancellationToken)
    {
        var revision = Revision;
        var project = Project;
        if (project.Documents.Any(x => x.GetFileType() == CodeFileType.Razor))
        {
            using var benchmark = new BenchmarkTimer(Log, $"Razor components of {Name}");
            var solution = await RazorVisitor.CompileRazor(project.Solution, ImmutableArray.Create(ProjectId), GlobalUsing.Items.ToImmutableArray(), benchmark, cancellationToken).ConfigureAwait(false);
            project = solution.GetRequiredProject(ProjectId);
        }

        var compilation = await project.GetRequiredCompilationAsync(cancellationToken).ConfigureAwait(false);
        using var assemblyStream = new MemoryStream();
        var emitResult = compilation.Emit(assemblyStream, cancellationToken: cancellationToken);
        var diagnostics = emitResult.Diagnostics
            .Where(x => x.Severity != DiagnosticSeverity.Hidden)
            .Select(CompilationDiagnostic.FromCSharpDiagnostic)
            .ToArray();
        if (!emitResult.Success)
        {
            return new CompileToAssemblyResult { Compilation = compilation, Diagnostics = diagnostics, Revision = revision };
        }

        var assemblyBytes = assemblyStream.ToArray();
        var weavers = AddNotifyPropertyChanged
            ? Weavers.Items.Append(AddNotifyPropertyChangedAssemblyWeaver.Instance)
            : Weavers.Items;
        foreach (var weaver in weavers)
        {
            assemblyBytes = await weaver.Apply(assemblyBytes).ConfigureAwait(false);
        }

        return new CompileToAssemblyResult { Compilation = compilation, Diagnostics = diagnostics, AssemblyBytes = assemblyBytes, Revision = revision };
    }

    private CodeFile AddOrUpdate(DocumentId documentId, string path, string content)
    {
        var codeFile = new CodeFile
        {
            DocumentId = documentId,
            FullPath = path,
            Path = path,
            Name = Path.GetFileName(path),
            Content = content,
            Revision = Revision + 1,
        };
        Files.AddOrUpdate(codeFile);
        return codeFile;
    }

    private void ResetProject()
    {
        Interlocked.Increment(ref mutableRevision);
        inMemoryProject = new Lazy<Project>(BuildProject);
        csharpImportsDocument = new Lazy<Document>(BuildImportsDocument);
    }

    private Project BuildProject()
    {
        var references = References.Items
            .Concat(AssemblyReferences.Items.Select(MetadataReferencesFactory.CreateMetadataReference))
            .Distinct()
            .ToArray();
        var solution = workspace.CurrentSolution
            .AddProject(ProjectInfo.Create(ProjectId, VersionStamp.Create(), Name, Name, LanguageNames.CSharp,
                compilationOptions: CompilationOptions.WithUsings(GlobalUsing.Items),
                parseOptions: ParseOptions,
                metadataReferences: references));
        foreach (var file in Files.Items)
        {
            solution = solution.AddDocument(DocumentInfo.Create(file.DocumentId, file.Name,
                sourceCodeKind: ParseOptions.Kind,
                loader: TextLoader.From(TextAndVersion.Create(SourceText.From(file.Content, Encoding.UTF8), VersionStamp.Create())),
                filePath: file.Path));
        }

        return solution.GetRequiredProject(ProjectId);
    }

    /// <summary>
    /// The usings as a document of their own project, for the editor: the compilation takes them from the options.
    /// </summary>
    private Document BuildImportsDocument()
    {
        var importsProjectId = CsharpImportsDocumentId.ProjectId;
        var imports = GlobalUsing.Items.Select(x => $"global using {x};").ToArray();
        return Project.Solution
            .AddProject(importsProjectId, Name + ".Imports", Name + ".Imports", LanguageNames.CSharp)
            .AddDocument(CsharpImportsDocumentId, "_Imports.g.cs", SourceText.From(string.Join(Environment.NewLine, imports)))
            .GetDocument(CsharpImportsDocumentId);
    }
}
