/*
 * Renders the notification container component. It forwards the overlay's content container only
 * when NotificationsOverlay and its ContentContainer are both non-null; otherwise the parameter is
 * left out and the child keeps its own default.
 */
using LorraLia.Blazor.Constants;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Notifications;
using TordaLor.Blazor.Wpf;

namespace LorraLia.Blazor.Controls.Notifications.Views; 

[UsedImplicitly]
public partial class BlazorNotificationContainer : BlazorReactiveComponent
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(BlazorNotificationContainerComponent));
        if (NotificationsOverlay?.ContentContainer != null)
        {
            __builder.AddComponentParameter(1, nameof(BlazorNotificationContainerComponent.ContentContainer), NotificationsOverlay.ContentContainer);
        }
        __builder.CloseComponent();
    }
}
