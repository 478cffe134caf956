// Stand-in for AvalonEdit (not served): an editable text with line offsets, batched updates and a
// change event raised once per update.
using System;
using System.Collections.Generic;
using System.Text;

namespace ICSharpCode.AvalonEdit.Document;

public interface ISegment
{
    int Offset { get; }

    int Length { get; }

    int EndOffset { get; }
}

public sealed class DocumentLine : ISegment
{
    internal DocumentLine(int lineNumber, int offset, int length)
    {
        LineNumber = lineNumber;
        Offset = offset;
        Length = length;
    }

    public int LineNumber { get; }

    public int Offset { get; }

    /// <summary>
    /// Length without the line break.
    /// </summary>
    public int Length { get; }

    public int EndOffset => Offset + Length;
}

public sealed class TextDocument
{
    private readonly StringBuilder text = new();
    private int updateDepth;
    private bool changedDuringUpdate;

    public TextDocument()
    {
    }

    public TextDocument(string initialText)
    {
        text.Append(initialText);
    }

    public event EventHandler TextChanged;

    public string Text
    {
        get => text.ToString();
        set => Replace(0, text.Length, value ?? string.Empty);
    }

    public int TextLength => text.Length;

    /// <summary>
    /// Lines of the current text; a text ending in a line break has an empty last line.
    /// </summary>
    public IList<DocumentLine> Lines
    {
        get
        {
            var result = new List<DocumentLine>();
            var lineStart = 0;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] != '\r' && text[i] != '\n')
                {
                    continue;
                }

                result.Add(new DocumentLine(result.Count + 1, lineStart, i - lineStart));
                if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                lineStart = i + 1;
            }
            result.Add(new DocumentLine(result.Count + 1, lineStart, text.Length - lineStart));
            return result;
        }
    }

    public string GetText(int offset, int length)
    {
        return text.ToString(offset, length);
    }

    public void Insert(int offset, string newText)
    {
        Replace(offset, 0, newText);
    }

    public void Remove(int offset, int length)
    {
        Replace(offset, length, string.Empty);
    }

    public void Replace(ISegment segment, string newText)
    {
        Replace(segment.Offset, segment.Length, newText);
    }

    public void Replace(int offset, int length, string newText)
    {
        if (offset < 0 || length < 0 || offset + length > text.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(offset), $"Segment {offset}+{length} is outside of the document of length {text.Length}");
        }

        text.Remove(offset, length);
        text.Insert(offset, newText ?? string.Empty);
        OnChanged();
    }

    /// <summary>
    /// Groups edits: TextChanged is raised once when the outermost update is disposed.
    /// </summary>
    public IDisposable RunUpdate()
    {
        updateDepth++;
        return new UpdateScope(this);
    }

    private void OnChanged()
    {
        if (updateDepth > 0)
        {
            changedDuringUpdate = true;
            return;
        }

        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    private void EndUpdate()
    {
        if (--updateDepth > 0 || !changedDuringUpdate)
        {
            return;
        }

        changedDuringUpdate = false;
        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    private sealed class UpdateScope : IDisposable
    {
        private TextDocument owner;

        public UpdateScope(TextDocument owner)
        {
            this.owner = owner;
        }

        public void Dispose()
        {
            owner?.EndUpdate();
            owner = null;
        }
    }
}
