using Microsoft.CodeAnalysis;

namespace LorraLia.Web.Repl.Shared;

public sealed record CompilationDiagnostic
{
    public string Code { get; init; }
    public DiagnosticSeverity Severity { get; init; }
    public string Description { get; init; }
    public string File { get; init; }

    /// <summary>
    /// 1-based line of the start of the diagnostic, null when it has no source location.
    /// </summary>
    public int? Line { get; init; }

    public static CompilationDiagnostic FromCSharpDiagnostic(Diagnostic diagnostic)
    {
        var lineSpan = diagnostic.Location.GetLineSpan();
        return new CompilationDiagnostic
        {
            Code = diagnostic.Id,
            Severity = diagnostic.Severity,
            Description = diagnostic.GetMessage(),
            File = diagnostic.Location.SourceTree?.FilePath,
            Line = diagnostic.Location.IsInSource ? lineSpan.StartLinePosition.Line + 1 : null,
        };
    }
}
