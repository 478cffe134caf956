using System;
using Unity;
using Unity.Extension;

namespace TordaLor.Prism;

public static class UnityExtensionTypeExtensions
{
    /// <summary>
    /// Creates the extension of the given type through the container and adds it, like AddNewExtension&lt;T&gt;
    /// with the type known only at run time.
    /// </summary>
    public static IUnityContainer AddNewExtension(this IUnityContainer container, Type extensionType)
    {
        return container.AddExtension((IUnityContainerExtensionConfigurator) container.Resolve(extensionType));
    }
}
