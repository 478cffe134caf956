using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.BlazorAuras.Overlays.WebUI.Prism
{
    /// <summary>
    /// Registers the WebUI overlay, so it is created from its saved properties.
    /// </summary>
    public sealed class WebUIOverlayRegistrations : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.Resolve<IAuraRegistrator>().Register<WebUIAuraOverlay>();
        }
    }
}
