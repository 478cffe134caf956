/*
 * Fixes the section type text to "GlobalSection", so the inherited end marker reads
 * "EndGlobalSection".
 */
namespace LorraLia.Repl.MSBuild;

internal sealed record CSharpSolutionGlobalSection : CSharpSolutionSection
{
    public override string SectionType { get; } = "GlobalSection";
}
