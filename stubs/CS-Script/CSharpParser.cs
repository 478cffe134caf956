// Stand-in for CS-Script (not served): reads the namespaces a script imports with using
// directives (aliases and static imports excluded).
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace CSScriptLib;

public sealed class CSharpParser
{
    public CSharpParser(string code)
    {
        var root = CSharpSyntaxTree.ParseText(code ?? string.Empty).GetCompilationUnitRoot();
        RefNamespaces = root.DescendantNodes()
            .OfType<UsingDirectiveSyntax>()
            .Where(x => x.Alias == null && x.StaticKeyword.RawKind == (int)SyntaxKind.None && x.Name != null)
            .Select(x => x.Name.ToString().Replace("global::", string.Empty))
            .Distinct()
            .ToArray();
    }

    public string[] RefNamespaces { get; }
}
