/*
 * Keeps a document's text in memory as a Roslyn SourceText and emits an event whenever
 * SetTextAsync replaces it. Reads and writes finish synchronously. Each instance gets a new
 * GUID-based id.
 */
namespace BlazorMonacoEditor.Scaffolding;

using System.Reactive.Linq;
using System.Reactive.Subjects;
using Microsoft.CodeAnalysis.Text;

public sealed class TextModel
    : ITextModel
{
    public SourceText Text { get; set; }

    public TextModelId Id { get; } = new TextModelId(Guid.NewGuid().ToString());

    public required string Path { get; init; }

    public IObservable<EventArgs> WhenChanged => subject.Value.AsObservable();

    /// <summary>
    /// Lazy, so the subject is only created when WhenChanged or SetTextAsync first uses it.
    /// </summary>
    readonly Lazy<Subject<EventArgs>> subject = new();

    public Task<SourceText> GetTextAsync(CancellationToken cancellationToken = default) => Task.FromResult(Text);

    public Task SetTextAsync(SourceText sourceText, CancellationToken cancellationToken = default)
    {
        Text = sourceText;
        // Assigning Text directly raises no event; only this method notifies WhenChanged
        // subscribers.
        subject.Value.OnNext(EventArgs.Empty);
        return Task.CompletedTask;
    }
}
