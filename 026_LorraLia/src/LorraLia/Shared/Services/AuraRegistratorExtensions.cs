using System;
using System.Linq;
using System.Reflection;

namespace LorraLia.Shared.Services;

public static class AuraRegistratorExtensions
{
    /// <summary>
    /// Registers every model class of the assembly (concrete, naming its properties type through IAuraObject&lt;T&gt;),
    /// so triggers, actions, overlays and nodes can be created from their stored properties.
    /// </summary>
    public static void RegisterModelsOf(this IAuraRegistrator registrator, Assembly assembly)
    {
        var register = typeof(IAuraRegistrator).GetMethods()
            .Single(x => x.Name == nameof(IAuraRegistrator.Register) && x.GetGenericArguments().Length == 1);
        var modelTypes = LoadableTypes(assembly)
            .Where(x => x.IsClass && !x.IsAbstract && !x.ContainsGenericParameters)
            .Where(x => x.GetInterfaces().Any(y => y.IsGenericType && y.GetGenericTypeDefinition() == typeof(IAuraObject<>)));
        foreach (var modelType in modelTypes)
        {
            register.MakeGenericMethod(modelType).Invoke(registrator, null);
        }
    }

    /// <summary>
    /// The types of the assembly that load here: where a type needs an assembly the machine lacks (the WPF side
    /// outside Windows), the others are still registered.
    /// </summary>
    private static Type[] LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(x => x != null).ToArray();
        }
    }
}
