/*
 * Editor component exposing commands that add and remove lifecycle event subscriptions.
 */
namespace LorraLia.DefaultAuras.Triggers.Lifecycle;

public partial class LifecycleEventsTriggerEditorComponent : BlazorReactiveComponent
{
    public ICommandWrapper AddSubscriptionCommand { get; }

    public ICommandWrapper RemoveSubscriptionCommand { get; }
}
