/*
 * Represents one entry in an AvalonEdit code-completion list. Choosing it swaps the typed segment
 * for its Text, and two items with the same Text compare equal.
 */
using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace LorraLia.CsScriptAuras.Scripting;

internal sealed class CompletionItem : ICompletionData
{
    public CompletionItem(string text)
    {
        Text = text;
        Description = "f(x) Result: " + text;
    }

    public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
    {
        // Replaces the whole completion segment rather than inserting at the caret, so the partly
        // typed word is overwritten by Text.
        textArea.Document.Replace(completionSegment, Text);
    }

    public ImageSource Image { get; }

    public string Text { get; }

    public object Content { get; }

    public object Description { get; }

    public double Priority { get; }

    private bool Equals(CompletionItem other)
    {
        return Text == other.Text;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return obj is CompletionItem other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Hashes Text only, which matches Equals, and a null Text hashes to 0.
        return Text?.GetHashCode() ?? 0;
    }
}
