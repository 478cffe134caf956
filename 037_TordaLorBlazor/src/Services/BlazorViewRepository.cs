using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TordaLor.Blazor.Services;

/// <summary>
/// The views marked with BlazorViewAttribute in the loaded assemblies (those that reference TordaLor.Blazor), read as
/// the assemblies load; a view's data context type is the attribute's or else the TContext of its
/// BlazorReactiveComponent base.
/// </summary>
public sealed class BlazorViewRepository : IBlazorViewRepository
{
    private readonly object gate = new();
    private readonly HashSet<Assembly> scannedAssemblies = new();
    private readonly Dictionary<(Type DataContextType, string Key), Type> viewsByContext = new();

    public Type FindViewType(Type dataContextType, string viewTypeKey = null)
    {
        if (dataContextType == null)
        {
            return null;
        }

        lock (gate)
        {
            ScanLoadedAssemblies();
            for (var type = dataContextType; type != null; type = type.BaseType)
            {
                if (viewsByContext.TryGetValue((type, viewTypeKey), out var view))
                {
                    return view;
                }
            }

            return dataContextType.GetInterfaces()
                .Select(x => viewsByContext.GetValueOrDefault((x, viewTypeKey)))
                .FirstOrDefault(x => x != null);
        }
    }

    public void RegisterViewType(Type viewType)
    {
        lock (gate)
        {
            Add(viewType, viewType.GetCustomAttribute<BlazorViewAttribute>());
        }
    }

    private void ScanLoadedAssemblies()
    {
        var ownName = typeof(BlazorViewAttribute).Assembly.GetName().Name;
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.IsDynamic || !scannedAssemblies.Add(assembly) ||
                assembly.GetReferencedAssemblies().All(x => x.Name != ownName))
            {
                continue;
            }

            foreach (var viewType in GetTypes(assembly))
            {
                var attribute = viewType.GetCustomAttribute<BlazorViewAttribute>();
                if (attribute is { IsForManualRegistrationOnly: false } && !viewType.IsAbstract && !viewType.IsGenericTypeDefinition)
                {
                    Add(viewType, attribute);
                }
            }
        }
    }

    private void Add(Type viewType, BlazorViewAttribute attribute)
    {
        var dataContextType = attribute?.DataContextType ?? GetContextType(viewType);
        if (dataContextType == null)
        {
            throw new ArgumentException($"View {viewType} names no data context type");
        }

        viewsByContext[(dataContextType, attribute?.ViewTypeKey)] = viewType;
    }

    private static Type GetContextType(Type viewType)
    {
        for (var type = viewType; type != null; type = type.BaseType)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BlazorReactiveComponent<>))
            {
                return type.GetGenericArguments()[0];
            }
        }

        return null;
    }

    private static IEnumerable<Type> GetTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(x => x != null);
        }
    }
}
