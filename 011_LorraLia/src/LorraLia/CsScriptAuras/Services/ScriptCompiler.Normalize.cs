using Microsoft.CodeAnalysis.CSharp;

namespace LorraLia.CsScriptAuras.Services;

internal sealed partial class ScriptCompiler
{
    /// <summary>
    /// Round-trips the generated code through the C# parser, as ScriptLoader does without
    /// rewriters, so the text handed to the evaluator is what Roslyn reads back.
    /// </summary>
    private static string NormalizeScriptCode(string generatedCode)
    {
        return CSharpSyntaxTree.ParseText(generatedCode).GetCompilationUnitRoot().ToFullString();
    }
}
