/*
 * Tells whether a compilation diagnostic came from C# or Razor.
 */
namespace LorraLia.Repl;

public enum CompilationDiagnosticKind
{
    CSharp,
    Razor
}
