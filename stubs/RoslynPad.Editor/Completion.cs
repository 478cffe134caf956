// Stand-in for RoslynPad.Editor (not served): the completion contracts of the code editor; an editor
// that shows completions takes them from an ICodeEditorCompletionProvider as a CompletionResult.
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.CodeCompletion;

namespace RoslynPad.Editor;

/// <summary>
/// One entry of the editor's completion list.
/// </summary>
public interface ICompletionDataEx : ICompletionData
{
}

/// <summary>
/// Source of the completion lists an editor shows.
/// </summary>
public interface ICodeEditorCompletionProvider
{
}

/// <summary>
/// The entries offered at one position of the text.
/// </summary>
public sealed class CompletionResult
{
    public CompletionResult(IList<ICompletionDataEx> completionList)
    {
        CompletionList = completionList;
    }

    public IList<ICompletionDataEx> CompletionList { get; }
}
