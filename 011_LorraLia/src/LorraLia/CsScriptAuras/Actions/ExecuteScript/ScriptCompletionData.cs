/*
 * Represents one entry in an AvalonEdit completion list, built from a single string. That string
 * is shown in the list, inserted when the entry is chosen, and given a fixed prefix to form its
 * description. Equality and hashing use only the text, so entries for the same word collapse in
 * sets or distinct filters.
 */
using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed class ScriptCompletionData : ICompletionData
    {
        private readonly ImageSource image;

        private readonly string text;

        private readonly object content;

        private readonly object description;

        private readonly double priority;

        /// <summary>
        /// The same string serves as the inserted Text and as the displayed Content.
        /// </summary>
        public ScriptCompletionData(string text)
        {
            this.text = text;
            this.content = text;
            this.description = "AvsRs" + text;
        }

        /// <summary>
        /// Replaces the whole segment tracked by the completion window with Text, so the partly
        /// typed word is overwritten rather than appended to.
        /// </summary>
        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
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

        /// <summary>
        /// Compares texts with string ==, which is ordinal, and matches GetHashCode below so equal
        /// entries hash alike; a null Text hashes to 0.
        /// </summary>
        private bool Equals(ScriptCompletionData other)
        {
            return Text == other.Text;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is ScriptCompletionData other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Text != null ? Text.GetHashCode() : 0;
        }
    }
}
