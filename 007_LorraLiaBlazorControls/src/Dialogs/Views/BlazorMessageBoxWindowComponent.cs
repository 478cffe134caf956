/*
 * Renders a message box window as a single AntDesign Alert whose type, title, description and icon
 * flag all come from the bound Model. Nothing else is drawn, so the dialog shows only this alert.
 */
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls.Dialogs.Views
{
    public class BlazorMessageBoxWindowComponent : BlazorReactiveComponent
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent(1, typeof(AntDesign.Alert));
            __builder.AddComponentParameter(2, nameof(AntDesign.Alert.Type), Model.AlertType);
            __builder.AddComponentParameter(3, nameof(AntDesign.Alert.Message), Model.Title);
            __builder.AddComponentParameter(4, nameof(AntDesign.Alert.Description), Model.Description);
            __builder.AddAttribute(5, nameof(AntDesign.Alert.ShowIcon), Model.ShowIcon);
            __builder.CloseComponent();
        }
    }
}
