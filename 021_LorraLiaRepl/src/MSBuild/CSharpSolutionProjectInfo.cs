/*
 * Describes one project entry: two GUIDs, a required name and file path, and its project sections,
 * which start empty rather than as a default array.
 */
using System;
using System.Collections.Immutable;

namespace LorraLia.Repl.MSBuild;

internal sealed record CSharpSolutionProjectInfo
{
    public Guid Id { get; init; }
    public Guid ProjectTypeId { get; init; }
    public required string Name { get; init; }
    public required string FilePath { get; init; }
    public ImmutableArray<CSharpSolutionProjectSection> Sections { get; init; } = ImmutableArray<CSharpSolutionProjectSection>.Empty;
}
