using System.Linq;
using System.Reflection;

namespace LorraLia.BehaviorTree;

/// <summary>
/// Formats an object as its type name followed by its public readable properties and their values.
/// </summary>
internal static class ObjectFormatter
{
    public static string ToStringFormatted(object value)
    {
        if (value == null)
        {
            return "null";
        }

        var type = value.GetType();
        var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.CanRead && x.GetIndexParameters().Length == 0)
            .Select(x => $"{x.Name} = {x.GetValue(value)}");
        return $"{type.Name} {{ {string.Join(", ", properties)} }}";
    }
}
