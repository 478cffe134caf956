using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.NetworkAuras.Prism;

public class NetworkAurasRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the network triggers and actions of this assembly, so they can be created from their stored properties.
    /// </summary>
    protected override void Initialize()
    {
        Container.Resolve<IAuraRegistrator>().RegisterModelsOf(typeof(NetworkAurasRegistrations).Assembly);
    }
}
