/*
 * Editor completion provider bound to one Roslyn Document, computing completions for a document,
 * position and optional trigger character.
 */
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using RoslynPad.Editor;

namespace LorraLia.Scripting.Roslyn;

public interface IRoslynCompletionProvider : ICodeEditorCompletionProvider
{
    Document Document { get; }

    Task<CompletionResult> GetCompletionData(Document document, int position, char? triggerChar, bool useSignatureHelp);
}
