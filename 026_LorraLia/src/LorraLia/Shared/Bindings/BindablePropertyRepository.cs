using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LorraLia.Shared.Bindings;

/// <summary>
/// The properties of a type that bindings can read or write: its public readable instance properties (no indexers),
/// by name; a path of several names ("A.B") walks through the property types.
/// </summary>
public sealed class BindablePropertyRepository : IBindablePropertyRepository
{
    public BindablePropertyInfo GetPropertyOrDefault(Type parentType, string propertyPath)
    {
        var type = parentType;
        BindablePropertyInfo result = null;
        foreach (var name in (propertyPath ?? string.Empty).Split('.', StringSplitOptions.RemoveEmptyEntries))
        {
            result = GetProperties(type).FirstOrDefault(x => x.Name == name);
            if (result == null)
            {
                return null;
            }

            type = result.PropertyInfo.PropertyType;
        }

        return result == null ? null : result with { PropertyPath = propertyPath, RootType = parentType, Depth = propertyPath.Count(x => x == '.') };
    }

    public IReadOnlyList<BindablePropertyInfo> GetProperties(Type parentType)
    {
        return parentType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.CanRead && x.GetIndexParameters().Length == 0)
            .GroupBy(x => x.Name)
            .Select(x => x.First())
            .Select(x => new BindablePropertyInfo { Name = x.Name, PropertyPath = x.Name, PropertyInfo = x, RootType = parentType })
            .ToArray();
    }
}
