using LorraLia.DefaultAuras.Scripting;
using LorraLia.Graphics.Services;
using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.DefaultAuras.Prism;

public class DefaultAurasRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the default triggers, actions and overlays of this assembly, so they can be created from their stored properties,
    /// the PlaySound scripting API (made for each script run, as the other scripting APIs are) and the image overlay
    /// body's image resolver (035's ImageBinaryResourceResolver).
    /// </summary>
    protected override void Initialize()
    {
        Container.RegisterType<IPlaySoundScriptingApi, PlaySoundScriptingApi>();
        Container.RegisterSingleton<IImageBinaryResourceResolver, ImageBinaryResourceResolver>();
        Container.Resolve<IAuraRegistrator>().RegisterModelsOf(typeof(DefaultAurasRegistrations).Assembly);
    }
}
