namespace LorraLia.Web.Repl.Shared;

/// <summary>
/// Kind of a project file, taken from its extension.
/// </summary>
public enum CodeFileType
{
    Unknown,
    Razor,
    CSharp
}
