/*
 * Registers WindowMatchExpressionConverter in a Unity container as a JsonConverter named after its
 * type, so several converters can coexist.
 */
using Newtonsoft.Json;
using Unity;

namespace LorraLia.Shared.Scaffolding;

public static class ConfigSerializerExtensions
{
    public static void RegisterLorraLiaSharedConfigSerializerConverters(this IUnityContainer container)
    {
        container.RegisterType<JsonConverter, WindowMatchExpressionConverter>(nameof(WindowMatchExpressionConverter));
    }
}
