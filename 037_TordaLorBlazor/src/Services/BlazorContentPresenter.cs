using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TordaLor.Blazor.Services;

/// <summary>
/// Renders a view model (Content) with the view the repository holds for its type and ViewTypeKey, handing the model
/// over as the view's DataContext; a model without a view is shown as its text.
/// </summary>
public sealed class BlazorContentPresenter : ComponentBase
{
    [Inject]
    public IBlazorViewRepository ViewRepository { get; init; }

    [Parameter]
    public object Content { get; set; }

    [Parameter]
    public string ViewTypeKey { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Content == null)
        {
            return;
        }

        var viewType = ViewRepository.FindViewType(Content.GetType(), ViewTypeKey);
        if (viewType == null)
        {
            builder.AddContent(0, Content.ToString());
            return;
        }

        builder.OpenComponent(1, viewType);
        builder.AddComponentParameter(2, "DataContext", Content);
        builder.SetKey(Content);
        builder.CloseComponent();
    }
}
