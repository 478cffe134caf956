/*
 * Mirrors a DynamicData stream of string change sets into a new AvalonEdit TextDocument, which is
 * returned through the out parameter, with one item per document line. The change sets themselves
 * pass on downstream unchanged. Each set is paired with the latest value of an updating flag, and
 * every set that arrives with the flag false is written to the document inside one RunUpdate
 * block.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ICSharpCode.AvalonEdit.Document;
using DynamicData;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Scaffolding;

public static class TextEditorExtensions
{
    public static IObservable<IChangeSet<string>> BindToTextDocument(this IObservable<IChangeSet<string>> lines, out TextDocument result)
    {
        var textDocument = new TextDocument();
        var isTextDocumentUpdating = new BehaviorSubject<bool>(false);
        result = textDocument;
        return lines
            .Select(x => Observable.Using(isTextDocumentUpdating.GetCompletionDisposable, _ => Observable.Return(x)))
            .Switch<IChangeSet<string>>()
            .WithLatestFrom(isTextDocumentUpdating, (x, y) => new {ChangeSet = x, IsUpdating = y})
            .WithLatestFrom(Observable.Using(isTextDocumentUpdating.GetCompletionDisposable, 
                _ => textDocument.GetTextChanged()
                    .Where(x => !isTextDocumentUpdating.Value)
                    .StartWith(default(EventPattern<object>))),
                (x, y) => new { x.ChangeSet, x.IsUpdating })
            .Do(x =>
            {
                // A set paired with a true flag is not written to the document but still flows
                // downstream.
                if (x.IsUpdating)
                {
                    return;
                }

                using(textDocument.RunUpdate())
                {
                    foreach (var change in x.ChangeSet)
                    {
                        switch (change.Reason)
                        {
                            case ListChangeReason.Refresh:
                            case ListChangeReason.Replace:
                                // Sets the text of this item's line.
                                textDocument.Replace(textDocument.Lines[change.Item.CurrentIndex].Offset, textDocument.Lines[change.Item.CurrentIndex].Length, change.Item.Current);
                                break;
                            case ListChangeReason.Remove:
                                // Removes the line with its newline; the last line takes the newline before it.
                                var lines = textDocument.Lines;
                                var removed = change.Item.CurrentIndex;
                                // Example with lines a, b and c: removing index 0 deletes from the
                                // start of a up to the start of b. Removing index 2 deletes from
                                // the end of b to the end of c, so the text ends at b with no
                                // trailing newline.
                                var removedStart = removed == lines.Count - 1 && removed > 0 ? lines[removed - 1].EndOffset : lines[removed].Offset;
                                textDocument.Remove(removedStart, (removed < lines.Count - 1 ? lines[removed + 1].Offset : lines[removed].EndOffset) - removedStart);
                                break;
                            case ListChangeReason.RemoveRange:
                                var rangeLines = textDocument.Lines;
                                // The same rule applies to a whole range. Example with lines a, b
                                // and c and range index 1, count 2: last is 2, the final line, so
                                // the removal runs from the end of a to the end of c and leaves
                                // just a.
                                var last = change.Range.Index + change.Range.Count - 1;
                                var index = last == rangeLines.Count - 1 && change.Range.Index > 0 ? rangeLines[change.Range.Index - 1].EndOffset : rangeLines[change.Range.Index].Offset;
                                textDocument.Remove(index, (last < rangeLines.Count - 1 ? rangeLines[last + 1].Offset : rangeLines[last].EndOffset) - index);// ensure action is atomic -> isUpdating flag
                                break;
                            case ListChangeReason.Clear:
                                // This empties the whole text in one step instead of removing line
                                // by line.
                                textDocument.Text = string.Empty;
                                break;
                            // Moves are not mirrored, so the document's line order stays as it
                            // was.
                            case ListChangeReason.Moved:
                                break;
                            case ListChangeReason.Add:
                            case ListChangeReason.AddRange:
                                // Example: in an empty document, items "a" and "b" added at index
                                // 0 put "a" at offset 0, then a newline and "b" at the end.
                                // A single Add carries its item, not a range.
                                var added = change.Type == ChangeType.Item ? new RangeChange<string>(new[] { change.Item.Current }, change.Item.CurrentIndex) : change.Range;
                                // Items are inserted one at a time at their own index, so each
                                // insert sees the lines that the previous inserts added.
                                for (var lineNumber = added.Index;
                                     lineNumber < added.Index + added.Count;
                                     lineNumber++)
                                {
                                    // An item goes with a newline in front of an existing line, or
                                    // after a newline at the end of the text.
                                    textDocument.Insert(
                                        lineNumber < textDocument.Lines.Count && textDocument.TextLength > 0 ? textDocument.Lines[lineNumber].Offset : textDocument.TextLength,
                                        lineNumber < textDocument.Lines.Count && textDocument.TextLength > 0 ? $"{added.ElementAt(lineNumber - added.Index)}{Environment.NewLine}" : textDocument.TextLength > 0 ? $"{Environment.NewLine}{added.ElementAt(lineNumber - added.Index)}" : added.ElementAt(lineNumber - added.Index)
                                    );// ensure action is atomic -> isUpdating flag
                                }
                                break;
                            default:
                                // Any other reason throws inside Do, which ends the returned
                                // observable with an error.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            })
            .Select(x => x.ChangeSet);
    }
}
