/*
 * Describes one script build: when it was compiled, the SDK version if known, per-project compiled
 * data keyed by id, which ids are the script and container projects, and the package references.
 */
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Scripting;

namespace LorraLia.Repl.Internal;

internal sealed record CompiledScriptData
{
    public string? SdkVersion { get; init; }
    public required DateTimeOffset CompiledAt { get; init; }
    public required ImmutableDictionary<ProjectId, ProjectCompilationData> Projects { get; init; }
    public required ProjectId ScriptProjectId { get; init; }
    public required ProjectId ContainerProjectId { get; init; }
    public required ImmutableArray<CsharpPackageReference> PackageReferences { get; init; }
}
