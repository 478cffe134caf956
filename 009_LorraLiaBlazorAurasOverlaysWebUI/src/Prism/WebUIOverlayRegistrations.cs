using LorraLia.Scripting.Services;
using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.BlazorAuras.Overlays.WebUI.Prism
{
    /// <summary>
    /// Registers the WebUI overlay, so it is created from its saved properties, and the compiler of its project.
    /// </summary>
    public sealed class WebUIOverlayRegistrations : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IContinuousCompiler, ContinuousCompiler>();
            Container.Resolve<IAuraRegistrator>().Register<WebUIAuraOverlay>();
        }
    }
}
