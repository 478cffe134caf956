/*
 * Names the kinds of code file the REPL distinguishes, with Unknown as the default.
 */
namespace LorraLia.Repl;

public enum CodeFileType
{
    Unknown,
    Razor,
    CSharp,
    CSharpScript,
    CSharpProject,
    Css,
    Html,
    JavaScript,
    Markdown,
    Config,
    Text,
    VisualBasic,
    Json,
    Ini,
    Yaml,
    BlazorComponent
}
