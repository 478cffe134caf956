namespace LorraLia.Repl.Services;

/// <summary>
/// Generator of readable project names.
/// </summary>
public interface IProjectCoolNameGenerator
{
    string Next();
}
