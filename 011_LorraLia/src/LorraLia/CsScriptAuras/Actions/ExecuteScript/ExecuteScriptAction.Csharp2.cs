/*
 * Supplies one AvalonEdit code-completion entry for script editing: choosing it writes its text
 * into the document, and its equality depends only on that text.
 */
using System;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed class ScriptCompletionData : ICompletionData
    {
        public ScriptCompletionData(string text)
        {
            Text = text;
            Description = "Description for " + text;
        }

        /// <summary>
        /// Replaces the segment typed so far with the full Text, so choosing "Console" after typing
        /// "Con" leaves "Console".
        /// </summary>
        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs keysPressed)
        {
            textArea.Document.Replace(completionSegment, Text);
        }

        /// <summary>
        /// Never assigned here, so Image stays null and Priority stays 0.
        /// </summary>
        public System.Windows.Media.ImageSource Image { get; }

        public string Text { get; }

        public object Content => Text;

        public object Description { get; }

        public double Priority { get; }

        private bool Equals(ScriptCompletionData other)
        {
            return Text == other.Text;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            // Entries with the same Text compare equal, which matches GetHashCode.
            return obj is ScriptCompletionData other ? Equals(other) : false;
        }

        public override int GetHashCode()
        {
            return Text?.GetHashCode() ?? 0;
        }
    }
}
