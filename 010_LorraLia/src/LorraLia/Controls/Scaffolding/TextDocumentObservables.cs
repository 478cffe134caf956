using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ICSharpCode.AvalonEdit.Document;

namespace LorraLia.Controls.Scaffolding;

internal static class TextDocumentObservables
{
    /// <summary>
    /// Each change of the document text.
    /// </summary>
    public static IObservable<EventPattern<object>> GetTextChanged(this TextDocument document)
    {
        return Observable.FromEventPattern(h => document.TextChanged += h, h => document.TextChanged -= h);
    }

    /// <summary>
    /// A disposable that completes the subject when it is disposed.
    /// </summary>
    public static IDisposable GetCompletionDisposable<T>(this ISubject<T> subject)
    {
        return Disposable.Create(subject.OnCompleted);
    }
}
