/*
 * Declares the inputs of a list section component: a title and count, empty and busy placeholder
 * texts, test identifiers, an optional truncation message and the child content to render. It
 * holds no logic of its own, and HasItems is a separate input from Count, so the caller decides
 * what counts as an empty list.
 */
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public partial class ScriptPropertyEditorListSection : BlazorReactiveComponent
{
    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public int Count { get; set; }

    [Parameter]
    public string CountText { get; set; }

    [Parameter]
    public bool HasItems { get; set; }

    [Parameter]
    public bool IsBusy { get; set; }

    [Parameter]
    public string EmptyText { get; set; }

    [Parameter]
    public string BusyText { get; set; }

    [Parameter]
    public string TestId { get; set; }

    [Parameter]
    public string AdditionalClass { get; set; }

    [Parameter]
    public string TruncationMessage { get; set; }

    [Parameter]
    public string TruncationTestId { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }
}
