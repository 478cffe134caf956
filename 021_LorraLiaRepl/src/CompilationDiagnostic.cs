/*
 * Turns Roslyn C# diagnostics and Razor diagnostics into one record shape, tagged with the kind it
 * came from, so both can be reported together.
 */
using Microsoft.AspNetCore.Razor.Language;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Repl;

public sealed record CompilationDiagnostic
{
    public string Code { get; init; } = null!;
    public DiagnosticSeverity Severity { get; init; }
    public string Description { get; init; } = null!;
    public string File { get; init; } = null!;
    /// <summary>
    /// One-based line number, or null when the diagnostic has no location in source.
    /// </summary>
    public int? Line { get; init; }
    public FileLinePositionSpan FileLinePositionSpan { get; init; }
    public TextSpan SourceSpan { get; init; }
    public CompilationDiagnosticKind Kind { get; init; }
    
    public static CompilationDiagnostic FromCSharpDiagnostic(Diagnostic diagnostic)
    {
        return new CompilationDiagnostic
        {
            Code = diagnostic.Id,
            Severity = diagnostic.Severity,
            Description = diagnostic.GetMessage(),
            File = diagnostic.Location.SourceTree?.FilePath,
            Line = diagnostic.Location.IsInSource ? diagnostic.Location.GetLineSpan().StartLinePosition.Line + 1 : null,
            FileLinePositionSpan = diagnostic.Location.GetLineSpan(),
            SourceSpan = diagnostic.Location.SourceSpan,
            Kind = CompilationDiagnosticKind.CSharp
        };
    }
    
    /// <summary>
    /// Only Razor errors stay errors; every other Razor severity becomes a warning, and no file,
    /// line or span is filled in.
    /// </summary>
    public static CompilationDiagnostic FromRazorDiagnostic(RazorDiagnostic diagnostic)
    {
        return new CompilationDiagnostic
        {
            Code = diagnostic.Id,
            Severity = diagnostic.Severity == RazorDiagnosticSeverity.Error ? DiagnosticSeverity.Error : DiagnosticSeverity.Warning,
            Description = diagnostic.GetMessage(),
            File = null,
            Line = null,
            FileLinePositionSpan = default,
            SourceSpan = default,
            Kind = CompilationDiagnosticKind.Razor
        };
    }
}
