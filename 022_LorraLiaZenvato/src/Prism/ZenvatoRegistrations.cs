using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.Zenvato.Prism;

public class ZenvatoRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the input nodes of this assembly, so they can be created from their stored properties.
    /// </summary>
    protected override void Initialize()
    {
        Container.Resolve<IAuraRegistrator>().RegisterModelsOf(typeof(ZenvatoRegistrations).Assembly);
    }
}
