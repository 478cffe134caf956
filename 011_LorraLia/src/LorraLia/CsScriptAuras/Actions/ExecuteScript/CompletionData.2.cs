/*
 * Provides an AvalonEdit completion entry that writes its text over the typed segment when it is
 * picked; entries are equal, and hash alike, when their text matches.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;
using System;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed class CompletionData : ICompletionData
    {
        private readonly System.Windows.Media.ImageSource image;

        public CompletionData(string text)
        {
            Text = text;
            this.Description = "Test description" + text;
        }
        public void Complete(TextArea textArea, ICSharpCode.AvalonEdit.Document.ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            // Replaces the whole segment AvalonEdit passes in, so the partly typed word is
            // overwritten rather than appended to.
            textArea.Document.Replace(completionSegment, Text);
        }

        public System.Windows.Media.ImageSource Image
        {
            get { return this.image; }
        }

        public string Text { get; private set; }

        // Use this property if you want to show a fancy UIElement in the list.
        public object Content => Text;

        public object Description { get; }

        public double Priority => 0;

        public override bool Equals(object obj)
        {
            // This is a reference check only, because the class defines no == operator.
            if (this == obj)
            {
                return true;
            }

            if (obj is CompletionData r)
            {
                return Equals(r);
            }

            return false;
        }

        private bool Equals(CompletionData dt)
        {
            return this.Text == dt.Text;
        }

        public override int GetHashCode()
        {
            // Null text hashes to 0, which stays consistent with Equals, where two null texts
            // compare equal.
            return this.Text?.GetHashCode() ?? 0;
        }
    }
}
