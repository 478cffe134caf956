/*
 * Base record for sections: each subclass fixes the type text, and every section may carry a name,
 * a value and a list of pairs.
 */
using System.Collections.Immutable;

namespace LorraLia.Repl.MSBuild;

internal abstract record CSharpSolutionSection
{
    public abstract string SectionType { get; }
    /// <summary>
    /// Computed from SectionType on every read, so "GlobalSection" gives "EndGlobalSection".
    /// </summary>
    public string EndSectionType => $"End{SectionType}";
    public string? Name { get; init; }
    public string? Value { get; init; }
    public ImmutableArray<CSharpSolutionKvp> Values { get; init; } = ImmutableArray<CSharpSolutionKvp>.Empty;
}
