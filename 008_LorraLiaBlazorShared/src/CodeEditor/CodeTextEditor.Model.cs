using System;
using BlazorMonacoEditor.Scaffolding;
using Microsoft.AspNetCore.Components;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class CodeTextEditor
{
    /// <summary>
    /// The text model shown in the editor.
    /// </summary>
    [Parameter]
    public ITextModel ActiveTextModel { get; set; }

    /// <summary>
    /// The in-memory URI under which the editor keeps a model: its path below inmemory://model/.
    /// </summary>
    private static Uri GetModelUri(ITextModel model)
    {
        return model == null ? null : new Uri(new Uri("inmemory://model/"), model.Path.TrimStart('/'));
    }
}
