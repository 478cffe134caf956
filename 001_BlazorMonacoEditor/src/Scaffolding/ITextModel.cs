namespace BlazorMonacoEditor.Scaffolding;

using Microsoft.CodeAnalysis.Text;

/// <summary>
/// A text model shown in the editor: an id, a path and its text, with a notification when the text is set.
/// </summary>
public interface ITextModel
{
    TextModelId Id { get; }

    string Path { get; }

    IObservable<EventArgs> WhenChanged { get; }

    Task<SourceText> GetTextAsync(CancellationToken cancellationToken = default);

    Task SetTextAsync(SourceText sourceText, CancellationToken cancellationToken = default);
}
