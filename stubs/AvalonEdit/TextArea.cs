// Stand-in for AvalonEdit (not served): the editing surface; completion items edit its document.
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing;

public class TextArea : Control
{
    public TextDocument Document { get; set; } = new();
}
