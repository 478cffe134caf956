/*
 * Unity container extension that registers the logger factory adapter, the log4net-backed logger
 * provider, the AES cipher and the SHA-512 hash service as singletons once the extension is added.
 */
using LorraLia.Loader.Shared.Scaffolding;
using LorraLia.Loader.Shared.Security;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using RestEase;
using Unity;
using Unity.Extension;

namespace LorraLia.Loader.Shared.Prism
{
    public sealed class LoaderUnityExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // Because these are singletons, every resolve shares one LoggerProvider cache. Unity
            // builds LoggerFactoryAdapter by injecting the ILoggerProvider registered here.
            Container
                .RegisterSingleton<ILoggerFactory, LoggerFactoryAdapter>()
                .RegisterSingleton<ILoggerProvider, LoggerProvider>()
                .RegisterSingleton<ICipher, AesCipher>()
                .RegisterSingleton<IHashService, HashService>()
                ;
        }
    }
}
