using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LorraLia.Shared.Scaffolding.Services;

/// <summary>
/// A writable property found while walking an object graph, with the object that owns it and its
/// dotted path from the root ("Overlay.WindowIcon", "Items[2].Image").
/// </summary>
public readonly record struct TargetPropertyInfo(PropertyInfo Property, object TargetObject, string CurrentPath);

/// <summary>
/// Orders resource properties when they are listed; lower comes first, unmarked ones last.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ResourceAttribute : Attribute
{
    public int Order { get; set; }
}

/// <summary>
/// Walks public properties of an object and of the objects and collections it holds, each object
/// once, and yields the writable properties whose type can hold the requested type.
/// </summary>
public static class TargetPropertyInfoServiceTransient
{
    public static IEnumerable<TargetPropertyInfo> EnumerateProperties(object targetObject, Type propertyType)
    {
        var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
        return Enumerate(targetObject, propertyType, null, visited);
    }

    private static IEnumerable<TargetPropertyInfo> Enumerate(object target, Type propertyType, string path, HashSet<object> visited)
    {
        if (target == null || IsLeaf(target.GetType()) || !visited.Add(target))
        {
            yield break;
        }

        if (target is IEnumerable enumerable)
        {
            var index = 0;
            foreach (var item in enumerable)
            {
                foreach (var nested in Enumerate(item, propertyType, $"{path}[{index++}]", visited))
                {
                    yield return nested;
                }
            }

            yield break;
        }

        foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.CanRead && x.GetIndexParameters().Length == 0))
        {
            var currentPath = string.IsNullOrEmpty(path) ? property.Name : $"{path}.{property.Name}";
            if (property.CanWrite && (property.PropertyType.IsAssignableFrom(propertyType) || propertyType.IsAssignableFrom(property.PropertyType)))
            {
                yield return new TargetPropertyInfo(property, target, currentPath);
            }

            object value;
            try
            {
                value = property.GetValue(target);
            }
            catch (TargetInvocationException)
            {
                continue;
            }

            if (value != null && !propertyType.IsInstanceOfType(value))
            {
                foreach (var nested in Enumerate(value, propertyType, currentPath, visited))
                {
                    yield return nested;
                }
            }
        }
    }

    private static bool IsLeaf(Type type)
    {
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) ||
               type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Uri) || type == typeof(byte[]) ||
               type.IsPointer || typeof(Delegate).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type);
    }
}
