using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ICSharpCode.AvalonEdit.Document;
using DynamicData;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Scaffolding;

public static class TextEditorExtensions
{
    /// <summary>
    /// The document is created and handed out at once, but changes reach it only while the returned
    /// observable is subscribed, and they are applied once per subscription.
    /// </summary>
    public static IObservable<IChangeSet<string>> BindToTextDocument(this IObservable<IChangeSet<string>> lines, out TextDocument result)
    {
        var textDocument = new TextDocument();
        var isTextDocumentUpdating = new BehaviorSubject<bool>(false);
        result = textDocument;
        return lines
            .Select(x => Observable.Using(isTextDocumentUpdating.GetCompletionDisposable, _ => Observable.Return(x)))
            .Switch()
            .WithLatestFrom(isTextDocumentUpdating, (x, y) => new {ChangeSet = x, IsUpdating = y})
            .WithLatestFrom(Observable.Using(isTextDocumentUpdating.GetCompletionDisposable, 
                _ => textDocument.GetTextChanged()
                    .Where(x => !isTextDocumentUpdating.Value)),
                (x, y) => new { x.ChangeSet, x.IsUpdating })
            .Do(x =>
            {
                if (x.IsUpdating)
                {
                    return;
                }

                // RunUpdate batches every edit of one change set into a single document update, so
                // change events fire once after the block.
                using(textDocument.RunUpdate())
                {
                    foreach (var change in x.ChangeSet)
                    {
                        switch (change.Reason)
                        {
                            case ListChangeReason.Refresh:
                            case ListChangeReason.Replace:
                                // Sets the whole document text to this one item.
                                textDocument.Text = change.Item.Current;
                                break;
                            case ListChangeReason.Remove:
                                textDocument.Remove(change.Item.CurrentIndex, 1);
                                break;
                            case ListChangeReason.RemoveRange:
                                var index = textDocument.Lines.Count - change.Range.Count;
                                while (textDocument.Lines.Count > index)
                                {
                                    textDocument.Remove(textDocument.Lines[index].Offset, 1);// ensure action is atomic -> isUpdating flag
                                }
                                
                                break;
                            case ListChangeReason.Clear:
                                textDocument.Text = string.Empty;
                                break;
                            // Moves are ignored and leave the document unchanged.
                            case ListChangeReason.Moved:
                                break;
                            case ListChangeReason.Add:
                            case ListChangeReason.AddRange:
                                // Example: in an empty document, items "a" and "b" added at index
                                // 0 put "a" plus a newline at offset 0, then "b" at the start of
                                // the new second line.
                                for (var lineNumber = change.Range.Index;
                                     lineNumber < change.Range.Index + change.Range.Count;
                                     lineNumber++)
                                {
                                    // Lines past the last existing line are appended at the end of
                                    // the text.
                                    textDocument.Insert(
                                        lineNumber >= textDocument.Lines.Count ? textDocument.TextLength : textDocument.Lines[lineNumber].Offset,
                                        lineNumber < change.Range.Count - 1 ? $"{change.Range.ElementAt(lineNumber - change.Range.Index)}{Environment.NewLine}" : change.Range.ElementAt(lineNumber - change.Range.Index)
                                    );// ensure action is atomic -> isUpdating flag
                                }
                                break;
                            default:
                                // An unknown change reason throws, which ends the returned
                                // observable with an error.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            })
            .Select(x => x.ChangeSet);
    }
}
