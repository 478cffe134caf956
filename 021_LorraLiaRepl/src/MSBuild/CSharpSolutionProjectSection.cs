/*
 * Fixes the section type text to "ProjectSection", so the inherited end marker reads
 * "EndProjectSection".
 */
namespace LorraLia.Repl.MSBuild;

internal sealed record CSharpSolutionProjectSection : CSharpSolutionSection
{
    public override string SectionType { get; } = "ProjectSection";
}
