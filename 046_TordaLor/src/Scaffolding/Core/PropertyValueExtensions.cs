using System;
using System.Reflection;

namespace TordaLor.Scaffolding;

public static class PropertyValueExtensions
{
    /// <summary>
    /// The value of the public instance property with that name; throws ArgumentException when the
    /// object has no such property.
    /// </summary>
    public static T GetPropertyValue<T>(this object instance, string propertyName)
    {
        return (T)GetProperty(instance, propertyName).GetValue(instance);
    }

    /// <summary>
    /// Sets the public instance property with that name; throws ArgumentException when the object has
    /// no such property.
    /// </summary>
    public static void SetPropertyValue<T>(this object instance, string propertyName, T value)
    {
        GetProperty(instance, propertyName).SetValue(instance, value);
    }

    private static PropertyInfo GetProperty(object instance, string propertyName)
    {
        if (instance == null)
        {
            throw new ArgumentNullException(nameof(instance));
        }

        return instance.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance)
               ?? throw new ArgumentException($"{instance.GetType()} has no property {propertyName}", nameof(propertyName));
    }
}
