/*
 * Supplies one entry for an AvalonEdit completion list: it shows a variable name, describes it as
 * an expected variable, and on selection writes that name into the document. Entries compare and
 * hash by their text alone, so a hash-based set keeps one entry per name.
 */
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed class CompletionData : ICompletionData
    {
        private readonly string text;
        private readonly object content;
        private readonly object description;
        private readonly double priority;
        private readonly ImageSource image;
        public CompletionData(string text)
        {
            this.text = text;
            content = text;
            description = "Expected variable: " + text;
        }
 
        public void Complete(TextArea textArea, ISegment completionSegment, System.EventArgs dropEventArgs)
        {
            // Overwrites the segment with the full name; for example, a typed "co" becomes
            // "count".
            textArea.Document.Replace(completionSegment, this.Text);    
        }
 
        public ImageSource Image { get => image; }
 
        public string Text { get => text; }
 
        public object Content { get => content; }
 
        public object Description{ get => description; }
 
        public double Priority { get => priority; }
        
        bool Equals(CompletionData other)
        {
            return Text == other.Text;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (ReferenceEquals(null, obj)) return false;
            // Only another CompletionData can be equal, and the private overload compares Text
            // ordinally.
            return obj is CompletionData other && Equals(other);
        }

        public override int GetHashCode()
        {
            // A null Text hashes to 0, which agrees with Equals because two null texts compare
            // equal.
            return Text?.GetHashCode() ?? 0;
        }
    }
}
