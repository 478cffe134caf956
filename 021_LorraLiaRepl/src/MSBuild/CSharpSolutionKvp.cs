/*
 * Holds one name and value pair; the empty constructor leaves both null until init setters assign
 * them.
 */
namespace LorraLia.Repl.MSBuild;

internal sealed record CSharpSolutionKvp
{
    public CSharpSolutionKvp(string name, string value)
    {
        Name = name;
        Value = value;
    }

    public CSharpSolutionKvp()
    {
    }

    public string Name { get; init; }
    public string Value { get; init; }
}
