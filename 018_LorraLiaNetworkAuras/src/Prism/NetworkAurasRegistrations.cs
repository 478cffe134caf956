using LorraLia.NetworkAuras.Services;
using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.NetworkAuras.Prism;

public class NetworkAurasRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the message service and the network triggers and actions of this assembly, so they can be created from their stored properties.
    /// </summary>
    protected override void Initialize()
    {
        Container.RegisterSingleton<IMessageService, MessageService>();
        Container.Resolve<IAuraRegistrator>().RegisterModelsOf(typeof(NetworkAurasRegistrations).Assembly);
    }
}
