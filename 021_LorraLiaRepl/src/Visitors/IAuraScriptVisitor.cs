/*
 * Lets a disposable visitor hook into script handling. It is told when scripts are added or
 * disposed, and it can transform the Roslyn Solution at setup, on save, on load and before
 * compilation. It can also rewrite assembly bytes, resolve references and supply embedded
 * resources. Solution is immutable, so each hook returns the Solution to continue with.
 */
using System.Collections.Immutable;
using System.IO;
using System.Reactive.Linq;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

public interface IAuraScriptVisitor : IDisposable
{
    ScriptVisitorPriority Priority { get; }

    void WhenAdded(IAuraScript script);

    void WhenDisposed(IAuraScript script);
            
    Solution OneTimeSetup(Solution solution);

    Task<byte[]> ProcessAssemblyBytes(byte[] assemblyBytes);

    Task<Solution> SaveToFileSystemAsync(Solution solution, DirectoryInfo targetDir);

    Task<Solution> LoadFromFileSystemAsync(Solution solution, FileInfo solutionFile);
            
    Task<Solution> BeforeCompilationAsync(Solution solution);

    Task<ImmutableArray<PortableExecutableReference>> ResolveReference(string reference, string baseFilePath, MetadataReferenceProperties properties);

    Task<ImmutableArray<ResourceDescription>> PrepareEmbeddedResources(Project project);
}
