using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.DefaultAuras.Prism;

public class DefaultAurasRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the default triggers, actions and overlays of this assembly, so they can be created from their stored properties.
    /// </summary>
    protected override void Initialize()
    {
        Container.Resolve<IAuraRegistrator>().RegisterModelsOf(typeof(DefaultAurasRegistrations).Assembly);
    }
}
