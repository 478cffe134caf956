/*
 * Immutable record naming an entry-point type and method, with a project id and a version that
 * defaults to 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace LorraLia.Repl.Internal;

internal sealed record AuraScriptBinariesAssemblyData
{
    public required string EntryPointTypeName { get; init; }
    public required string EntryPointMethodName { get; init; }
    public required Guid ProjectId { get; init; }
    public int Version { get; init; } = 1;
}
