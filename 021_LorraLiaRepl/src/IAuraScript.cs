using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using DynamicData;
using LorraLia.Repl.Mutations;
using LorraLia.Repl.Visitors;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using Diagnostic = Microsoft.CodeAnalysis.Diagnostic;

namespace LorraLia.Repl;

/// <summary>
/// One user script: its source text, Roslyn workspace, references, visitors and running.
/// </summary>
public interface IAuraScript : IDisposableReactiveObject
{
    /// <summary>
    /// Prefix for generated script assembly names, so they can be told apart from other loaded
    /// assemblies.
    /// </summary>
    public const string AssemblyPrefix = "ℛ_";
    
    // --- CONTENTS 

    SourceText SourceCode { get; set; }

    IAuraScriptManager Manager { get; }

    IAuraScriptMutationManager MutationManager { get; }

    ReactiveWorkspace Workspace { get; }

    /// <summary>
    /// Type of the object handed to RunAsync as hostObject.
    /// </summary>
    Type HostObjectType { get; }

    /// <summary>
    /// Host instance of the script, made on first use; replacing it drops the compiled state.
    /// </summary>
    Lazy<object> Host { get; set; }

    /// <summary>
    /// Name of the script for logs and the user.
    /// </summary>
    string Title { get; }

    // --- PROPERTIES ---

    DocumentId ScriptDocumentId { get; }

    ProjectId ScriptProjectId { get; }

    /// <summary>
    /// Project that contains the script project, separate from ScriptProjectId.
    /// </summary>
    ProjectId ContainerProjectId { get; }

    /// <summary>
    /// Projects of the script; raised as changed when a file of them is added, renamed or removed.
    /// </summary>
    ImmutableArray<ProjectId> Projects { get; }

    /// <summary>
    /// Returns metadata references that should be added additionally to solution
    /// </summary>
    ImmutableArray<MetadataReference> MetadataReferences { get; }

    /// <summary>
    /// Returns nuget references that should be added additionally to solution
    /// </summary>
    ImmutableArray<CsharpPackageReference> PackageReferences { get; }

    ImmutableArray<string> Imports { get; }
    ImmutableArray<IAuraScriptVisitor> Visitors { get; }
    
    /// <summary>
    /// Signals disposal of the script; subscribe to release per-script resources.
    /// </summary>
    IObservable<Unit> WhenDisposed { get; }

    // --- ADD CONTENTS ---

    void AddVisitors(params IAuraScriptVisitor[] visitors);

    void AddAssemblies(params Assembly[] assemblies);

    void AddPackageReferences(params CsharpPackageReference[] packageReferences);

    void RemovePackageReferences(params CsharpPackageReference[] packageReferences);

    void AddImports(params string[] imports);

    void SetProjectName(string projectName);

    // --- RESOLVE

    Task<ImmutableArray<Diagnostic>> GetDiagnostics(CancellationToken cancellationToken = default);

    Task<ImmutableArray<MetadataReference>> ResolveReferences(CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes no cancellation token, unlike the other resolve methods.
    /// </summary>
    Task<ImmutableArray<CsharpPackageReference>> GetReferences();
    
    Task<Solution> GetCurrentSolution(CancellationToken cancellationToken = default);

    // --- SERIALIZATION

    /// <summary>
    /// Support method that saves current state (i.e. compiled project file) to comfortably
    /// resume later
    /// </summary>
    Task<FileInfo> SaveToFileSystem(DirectoryInfo targetDir, CancellationToken cancellationToken = default);

    /// <summary>
    /// Support method that loads saved state and (optionally) recompiles it
    /// </summary>
    Task LoadFromFileSystem(FileInfo solutionFile, CancellationToken cancellationToken = default);

    // --- RUN
    
    /// <summary>
    /// Simple wrapper for run
    /// </summary>
    Task<AuraScriptState<object>> RunAsync(object hostObject = null, CancellationToken cancellationToken = default);
}
