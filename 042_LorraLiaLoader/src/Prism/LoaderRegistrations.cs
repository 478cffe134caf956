using LorraLia.Loader.Services;
using LorraLia.Loader.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.Loader.Prism
{
    /// <summary>
    /// Registers the connection to the hub: one loader service for the loader calls and the sign-in. The licence
    /// accessor, token provider and login popup are registered by the start itself.
    /// </summary>
    public sealed class LoaderRegistrations : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container
                .RegisterSingleton<LoaderService>()
                .RegisterFactory<ILoaderService>(x => x.Resolve<LoaderService>())
                .RegisterFactory<IBrowserAuthenticationService>(x => x.Resolve<LoaderService>());
        }
    }
}
