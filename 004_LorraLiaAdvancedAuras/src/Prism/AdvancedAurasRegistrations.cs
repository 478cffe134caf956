using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.AdvancedAuras.Prism;

public class AdvancedAurasRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the advanced triggers and actions of this assembly, so they can be created from their stored properties.
    /// </summary>
    protected override void Initialize()
    {
        Container.Resolve<IAuraRegistrator>().RegisterModelsOf(typeof(AdvancedAurasRegistrations).Assembly);
    }
}
