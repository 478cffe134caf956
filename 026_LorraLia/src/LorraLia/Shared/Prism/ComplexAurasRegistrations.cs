using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.Shared.Prism;

public class ComplexAurasRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the trigger group (ComplexAuraTrigger), so it can be created from its stored properties.
    /// </summary>
    protected override void Initialize()
    {
        Container.Resolve<IAuraRegistrator>().Register<ComplexAuraTrigger>();
    }
}
