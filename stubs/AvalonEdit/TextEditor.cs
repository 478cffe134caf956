// Stand-in for AvalonEdit (not served): a text editor control over a TextDocument, without
// rendering of its own; Text reads and writes the document.
using System;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit;

public class TextEditor : Control
{
    public TextEditor()
    {
        TextArea.Document.TextChanged += (_, _) => OnTextChanged(EventArgs.Empty);
    }

    public event EventHandler TextChanged;

    public TextArea TextArea { get; } = new();

    public TextDocument Document => TextArea.Document;

    public string Text
    {
        get => Document.Text;
        set => Document.Text = value;
    }

    protected virtual void OnTextChanged(EventArgs e)
    {
        TextChanged?.Invoke(this, e);
    }
}
