/*
 * Supplies one entry of an AvalonEdit code-completion list, where a single string serves as both
 * the inserted text and the displayed content, plus a generated description. When the entry is
 * chosen, Complete writes that text into the document. Equality and hashing look only at the text,
 * so two entries built from the same string count as equal.
 */
using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

using System.Windows.Controls;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed class ScriptCompletionData : ICompletionData
    {
        private readonly ImageSource image;
        private readonly string text;
        private readonly object content;
        private readonly object description;
        private readonly double priority;

        public ScriptCompletionData(string content)
        {
            this.text = content;
            this.content = content;
            this.description = "Description for " + content;
        }

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            // The whole segment is overwritten, not appended to: with "Con" typed and Text
            // "Console", the segment becomes "Console".
            textArea.Document.Replace(completionSegment, Text);
        }

        public ImageSource Image
        {
            get { return image; }
        }

        public string Text
        {
            get { return text; }
        }

        public object Content
        {
            get { return content; }
        }

        public object Description
        {
            get { return description; }
        }

        public double Priority
        {
            get { return priority; }
        }

        private bool Equals(ScriptCompletionData other)
        {
            // Compares only Text, so Description, Image and Priority play no part.
            return Text == other.Text;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (ReferenceEquals(null, obj)) return false;
            // The as-cast yields null for any other type, which then compares unequal.
            var other = obj as ScriptCompletionData;
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            // Hashes the same Text that Equals compares, keeping the two consistent, and gives 0
            // when Text is null.
            return Text?.GetHashCode() ?? 0;
        }
    }
}
