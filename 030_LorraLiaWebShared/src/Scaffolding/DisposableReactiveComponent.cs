using TordaLor.Scaffolding;

namespace LorraLia.Web.Shared.Scaffolding;

/// <summary>
/// Base of view models behind web components: property change notifications and an Anchors
/// collection that is disposed with the model.
/// </summary>
public abstract class DisposableReactiveComponent : DisposableReactiveObject
{
}
