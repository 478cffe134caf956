using LorraLia.DefaultAuras.Scripting;
using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.DefaultAuras.Prism;

public class DefaultAurasRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the default triggers, actions and overlays of this assembly, so they can be created from their stored properties,
    /// and the PlaySound scripting API (made for each script run, as the other scripting APIs are).
    /// </summary>
    protected override void Initialize()
    {
        Container.RegisterType<IPlaySoundScriptingApi, PlaySoundScriptingApi>();
        Container.Resolve<IAuraRegistrator>().RegisterModelsOf(typeof(DefaultAurasRegistrations).Assembly);
    }
}
