/*
 * Reads a Roslyn symbol's documentation XML, parses it into a DocumentationComment and renders
 * that as Markdown with bold section headings. GetDocumentationAsMarkdown chains both steps and
 * returns null when the symbol carries no documentation XML.
 */
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Shared.Utilities;

namespace LorraLia.Repl.Services;

internal sealed class RoslynFormattedDocumentationProvider : IRoslynFormattedDocumentationProvider
{
    public DocumentationComment? GetDocumentation(ISymbol symbol)
    {
        var xml = symbol.GetDocumentationCommentXml();
        if (string.IsNullOrEmpty(xml))
        {
            return null;
        }

        // The null-forgiving operator is justified by the IsNullOrEmpty check above.
        return DocumentationComment.FromXmlFragment(xml!);
    }

    public string? GetDocumentationAsMarkdown(ISymbol symbol)
    {
        var xml = GetDocumentation(symbol);
        if (xml is null)
        {
            return null;
        }
        
        return ConvertToMarkdown(xml);
    }

    /// <summary>
    /// Writes sections in a fixed order: summary, parameters, type parameters, returns, value,
    /// remarks, example and exceptions, and skips any section that is blank. For example, summary
    /// "Adds" plus parameter a "first" yields "**Summary:** Adds", a blank line, "**Parameters:**"
    /// and "- `a`: first". A parse error or a blank fragment yields a fixed placeholder string
    /// instead of null.
    /// </summary>
    private static string ConvertToMarkdown(DocumentationComment? comment)
    {
        if (comment == null)
            throw new ArgumentNullException(nameof(comment));

        // Check for errors or ensure the comment exists
        if (comment.HadXmlParseError || string.IsNullOrWhiteSpace(comment.FullXmlFragment))
        {
            return "Documentation not available.";
        }

        var markdown = new StringBuilder();

        // Add Summary
        if (!string.IsNullOrWhiteSpace(comment.SummaryText))
        {
            markdown.AppendLine($"**Summary:** {comment.SummaryText}\n");
        }

        // Add Parameters
        if (comment.ParameterNames.Length > 0)
        {
            markdown.AppendLine("**Parameters:**");
            foreach (var paramName in comment.ParameterNames)
            {
                var paramText = comment.GetParameterText(paramName);
                if (!string.IsNullOrWhiteSpace(paramText))
                {
                    markdown.AppendLine($"- `{paramName}`: {paramText}");
                }
            }
            markdown.AppendLine();
        }

        // Add Type Parameters
        if (comment.TypeParameterNames.Length > 0)
        {
            markdown.AppendLine("**Type Parameters:**");
            foreach (var typeParamName in comment.TypeParameterNames)
            {
                var typeParamText = comment.GetTypeParameterText(typeParamName);
                if (!string.IsNullOrWhiteSpace(typeParamText))
                {
                    markdown.AppendLine($"- `{typeParamName}`: {typeParamText}");
                }
            }
            markdown.AppendLine();
        }

        // Add Returns
        if (!string.IsNullOrWhiteSpace(comment.ReturnsText))
        {
            markdown.AppendLine($"**Returns:** {comment.ReturnsText}\n");
        }

        if (!string.IsNullOrWhiteSpace(comment.ValueText))
        {
            markdown.AppendLine($"**Value:** {comment.ValueText}\n");
        }

        // Add Remarks
        if (!string.IsNullOrWhiteSpace(comment.RemarksText))
        {
            markdown.AppendLine($"**Remarks:**\n{comment.RemarksText}\n");
        }

        // Add Examples
        if (!string.IsNullOrWhiteSpace(comment.ExampleText))
        {
            // The example goes into an unlabelled fenced code block.
            markdown.AppendLine($"**Example:**\n```\n{comment.ExampleText}\n```\n");
        }

        // Add Exceptions
        if (comment.ExceptionTypes.Length > 0)
        {
            markdown.AppendLine("**Exceptions:**");
            foreach (var exceptionType in comment.ExceptionTypes)
            {
                var exceptionTexts = comment.GetExceptionTexts(exceptionType);
                foreach (var exceptionText in exceptionTexts)
                {
                    markdown.AppendLine($"- `{exceptionType}`: {exceptionText}");
                }
            }
        }

        // Trim strips the trailing newlines left by the final section's AppendLine.
        return markdown.ToString().Trim(); // Trim for extra safety
    }

    public RoslynFormattedDocumentationProvider()
    {
    }
}
