/*
 * Hosts a Monaco code editor. After the first render, it subscribes to model and content changes
 * and loads Text into the editor, then unfolds, formats and lays out the editor. Each content
 * change reads the whole editor text and passes it to EditorTextChanged, so the parent receives
 * the full text rather than the changed part.
 */
using System.Reactive.Disposables;
using System.Threading.Tasks;
using BlazorMonaco;
using BlazorMonaco.Editor;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.Controls;

public partial class BlazorCodeEditor : BlazorReactiveComponent
{
    /// <summary>
    /// Dereferenced during the first OnAfterRender, so it must already be assigned by then.
    /// </summary>
    private StandaloneCodeEditor editor;

    [Parameter]
    public string Id { get; set; } = "temporary-id";

    [Parameter]
    public string CssClass { get; set; } = "temporary-css";

    [Parameter]
    public string Text { get; set; } = "temporary text";
        
    [Parameter]
    public EventCallback<string> EditorTextChanged { get; set; }

    protected override async Task OnInitializedAsync()
    {
    }
        
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Passing this as the receiver makes Blazor re-render this component after each
            // callback runs.
            editor.OnDidChangeModel = EventCallback.Factory.Create<ModelChangedEvent>(this, OnDidChangeModel);
            editor.OnDidChangeModelContent = EventCallback.Factory.Create<ModelContentChangedEvent>(this, OnDidChangeModelContent);
            // Text is loaded only on the first render, so later changes to the parameter do not
            // reach the editor.
            SetValue(editor, Text).AddTo(Anchors);
        }
            
        base.OnAfterRender(firstRender);
    }

    protected static async Task SetValue(StandaloneCodeEditor editor, string value)
    {
        await editor.SetValue(value);
        await editor.Trigger("editor", "editor.unfoldAll");
        await editor.Trigger("editor", "editor.action.formatDocument");
        await editor.Layout();
    }

    protected static async Task<string> GetValue(StandaloneCodeEditor editor)
    {
        var value = await editor.GetValue();
        return value;
    }

    [UsedImplicitly]
    public async Task OnDidChangeModel(ModelChangedEvent e)
    {
    }
        
    [UsedImplicitly]
    public async Task OnDidChangeModelContent(ModelContentChangedEvent e)
    {
        // A null result from the editor is sent on as an empty string.
        var value = await GetValue(editor) ?? string.Empty;
        await EditorTextChanged.InvokeAsync(value);
    }
}
