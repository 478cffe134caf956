/*
 * An empty reactive component, registered as a component binding.
 */
using JetBrains.Annotations;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls.Notifications.Views;

[UsedImplicitly]
public class BlazorNotificationsOverlay : BlazorReactiveComponent
{
}
