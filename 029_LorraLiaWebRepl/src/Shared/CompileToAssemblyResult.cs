using Microsoft.CodeAnalysis;

namespace LorraLia.Web.Repl.Shared;

public sealed record CompileToAssemblyResult
{
    public Compilation Compilation { get; init; }

    public IReadOnlyList<CompilationDiagnostic> Diagnostics { get; init; }

    /// <summary>
    /// Null when the compilation had errors.
    /// </summary>
    public byte[] AssemblyBytes { get; init; }
}
