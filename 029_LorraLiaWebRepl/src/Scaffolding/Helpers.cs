/*
 * Reformats C# source by parsing it with Roslyn and rewriting its whitespace to four-space indents
 * and CRLF line breaks. The CodeFile extension runs the same formatting on a file's content and
 * returns a modified copy.
 */
using LorraLia.Web.Repl.Shared;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace LorraLia.Web.Repl.Scaffolding;

public static class CodeFileExtensions
{
    public static CodeFile WithFormattedContent(this CodeFile codeFile)
    {
        // Null or empty content returns the same instance and nothing is parsed.
        if (string.IsNullOrEmpty(codeFile.Content))
        {
            return codeFile;
        }

        return codeFile with
        {
            Content = FormatCsharpCode(codeFile.Content)
        };
    }

    public static string FormatCsharpCode(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return code;
        }

        var tree = CSharpSyntaxTree.ParseText(code);
        var root = tree.Format();
        var text = root.GetText();
        return $"{text}";
    }
}

public static class CSharpSyntaxTreeExtensions
{
    public static SyntaxTree Format(this SyntaxTree tree)
    {
        const string indentation = "    ";
        const string newLine = "\r\n";
        
        var root = tree.GetRoot();
        // Existing indentation and line breaks are replaced, not adjusted, so hand alignment in
        // the input is lost.
        var normalizedNode = root.NormalizeWhitespace(indentation, newLine);

        return normalizedNode.SyntaxTree;
    }
}
