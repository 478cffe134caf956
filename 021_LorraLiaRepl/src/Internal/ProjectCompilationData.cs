/*
 * Describes one compiled project: its id and name, its dependent version stamp, and the assembly
 * compiled from it.
 */
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Internal;

internal readonly record struct ProjectCompilationData
{
    public required ProjectId ProjectId { get; init; }
    public required string ProjectName { get; init; }
    public required VersionStamp ProjectDependentVersion { get; init; }
    public required CompiledAssemblyData AssemblyData { get; init; }
}
