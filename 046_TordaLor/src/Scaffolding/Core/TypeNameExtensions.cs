using System.Reflection;

namespace TordaLor.Scaffolding;

public static class TypeNameExtensions
{
    /// <summary>
    /// Name as written in C#: namespace-qualified, generic arguments in angle brackets,
    /// e.g. System.Collections.Generic.List&lt;System.Int32&gt;.
    /// </summary>
    public static string GetFriendlyName(this Type type)
    {
        if (type.IsArray)
        {
            return $"{type.GetElementType()!.GetFriendlyName()}[{new string(',', type.GetArrayRank() - 1)}]";
        }

        var name = type.IsNested && !type.IsGenericParameter
            ? $"{type.DeclaringType!.GetFriendlyName()}.{type.Name}"
            : type.IsGenericParameter ? type.Name : $"{type.Namespace}{(string.IsNullOrEmpty(type.Namespace) ? "" : ".")}{type.Name}";
        if (!type.IsGenericType)
        {
            return name;
        }

        var tickIndex = name.LastIndexOf('`');
        var baseName = tickIndex >= 0 ? name[..tickIndex] : name;
        return $"{baseName}<{string.Join(", ", type.GetGenericArguments().Select(GetFriendlyName))}>";
    }

    /// <summary>
    /// Constructor (public or not) taking exactly the given parameter types; throws when there is none.
    /// </summary>
    public static ConstructorInfo GetConstructorOrThrow(this Type type, params Type[] parameterTypes)
    {
        return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, binder: null, parameterTypes, modifiers: null)
               ?? throw new MissingMethodException($"Type {type} has no constructor taking ({string.Join(", ", parameterTypes.Select(x => x.Name))})");
    }
}
