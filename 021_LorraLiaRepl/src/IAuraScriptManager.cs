using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using LorraLia.Repl.Visitors;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl;

/// <summary>
/// Owns compilation, state persistence and execution for one script.
/// </summary>
public interface IAuraScriptManager
{
    /// <summary>
    /// Flag used to toggle compilation step, i.e. used when loading state from stream
    /// </summary>
    bool CompileOnLoad { get; set; }

    /// <summary>
    /// Flag used to serialize compiled assemblies
    /// </summary>
    bool PreserveBinaries { get; set; }

    /// <summary>
    /// Flag used to prevent multiple assembly loading on same AppDomain
    /// </summary>
    bool CompileOnce { get; set; }

    /// <summary>
    /// Revision stamps; comparing CompiledAt with ChangedAt is the natural dirty check, in line
    /// with IsCompiled.
    /// </summary>
    VersionStamp CreatedAt { get; }
    VersionStamp CompiledAt { get; }
    VersionStamp ChangedAt { get; }

    /// <summary>
    /// Represents an ODS revision which built assembly depends on
    /// </summary>
    VersionStamp DependentVersion { get; }

    VersionStamp CompiledVersion { get; }

    ImmutableArray<IAuraScriptRuntimeVisitor> Visitors { get; }

    /// <summary>
    /// Visitors are stored as an immutable array, so adding one replaces the array instead of
    /// mutating it.
    /// </summary>
    void AddVisitors(params IAuraScriptRuntimeVisitor[] visitors);

    /// <summary>
    /// Computes the revision the build depends on; DependentVersion holds the value from the last
    /// build.
    /// </summary>
    public Task<VersionStamp> GetDependentVersion(CancellationToken cancellationToken = default);

    /// <summary>
    ///     Returns the actual list of nuget packages, including the ones used transitively
    /// </summary>
    Task<ImmutableArray<CsharpPackageReference>> GetReferences(CancellationToken cancellationToken = default);

    /// <summary>
    /// If project graph is not dirty, returns cached result,
    /// otherwise compiles source code and returns built assembly
    /// </summary>
    Task<Assembly> GetOrCompile(CancellationToken cancellationToken = default);

    /// <summary>
    /// Support method that saves current state (i.e. compiled project file) to comfortably
    /// resume later
    /// </summary>
    Task<FileInfo> SaveState(DirectoryInfo targetDir, CancellationToken cancellationToken = default);

    /// <summary>
    /// Support method that loads saved state and (optionally) recompiles it
    /// </summary>
    Task LoadState(FileInfo stateFile, CancellationToken cancellationToken = default);

    /// <summary>
    /// Support method that saves current state to comfortably resume later
    /// </summary>
    bool TrySaveState(Stream outputStream, CancellationToken cancellationToken = default);

    /// <summary>
    /// Support method that saves current state to comfortably resume later
    /// </summary>
    Task SaveState(Stream outputStream, CancellationToken cancellationToken = default);

    /// <summary>
    /// Support method that loads saved state
    /// </summary>
    Task LoadState(Stream inputStream, CancellationToken cancellationToken = default);

    /// <summary>
    /// Simple wrapper for run
    /// </summary>
    Task<AuraScriptState<object>> RunAsync(object hostObject = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns true when script state is not dirty
    /// </summary>
    bool IsCompiled();

    /// <summary>
    /// Gets file provider with script assemblies (prepared code, weaved and recompiled)
    /// </summary>
    Task<IScriptFileProvider> GetScriptFileProvider(CancellationToken cancellationToken = default);
}
