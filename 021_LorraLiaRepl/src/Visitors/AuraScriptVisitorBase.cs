using System.Collections.Immutable;
using System.IO;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

/// <summary>
/// Base for script visitors: every hook hands the solution back unchanged, resolves no reference, leaves the
/// assembly bytes as they are and adds no resource; visitors override the steps they take part in.
/// </summary>
public abstract class AuraScriptVisitorBase : DisposableReactiveObject, IAuraScriptVisitor
{
    /// <summary>
    /// Folder next to each saved project file that holds the generated (.g.) files.
    /// </summary>
    protected const string GeneratedFolderName = "Generated";

    public ScriptVisitorPriority Priority { get; protected init; }

    public virtual void WhenAdded(IAuraScript script)
    {
    }

    public virtual void WhenDisposed(IAuraScript script)
    {
    }

    public virtual Solution OneTimeSetup(Solution solution) => solution;

    public virtual Task<byte[]> ProcessAssemblyBytes(byte[] assemblyBytes) => Task.FromResult(assemblyBytes);

    public virtual Task<Solution> SaveToFileSystemAsync(Solution solution, DirectoryInfo targetDir) => Task.FromResult(solution);

    public virtual Task<Solution> LoadFromFileSystemAsync(Solution solution, FileInfo solutionFile) => Task.FromResult(solution);

    public virtual Task<Solution> BeforeCompilationAsync(Solution solution) => Task.FromResult(solution);

    public virtual Task<ImmutableArray<PortableExecutableReference>> ResolveReference(string reference, string baseFilePath, MetadataReferenceProperties properties)
    {
        return Task.FromResult(ImmutableArray<PortableExecutableReference>.Empty);
    }

    public virtual Task<ImmutableArray<ResourceDescription>> PrepareEmbeddedResources(Project project)
    {
        return Task.FromResult(ImmutableArray<ResourceDescription>.Empty);
    }

    /// <summary>
    /// Project file of a saved project: {targetDir}/{project name}/{project name}.csproj.
    /// </summary>
    protected static FileInfo GetProjectFile(DirectoryInfo targetDir, Project project)
    {
        return new FileInfo(Path.Combine(targetDir.FullName, project.Name, project.Name + ".csproj"));
    }
}
