/*
 * Pairs a namespace with an assembly; Id joins them into a readable key, and FromType takes both
 * from a given type.
 */
using System.Reflection;

namespace LorraLia.Web.Repl;

public readonly record struct ReferenceDescriptor
{
    public string Id => $"{Namespace} in {Assembly?.FullName}";

    public required string Namespace { get; init; }
    public required Assembly Assembly { get; init; }

    public static ReferenceDescriptor FromType(Type type)
    {
        return new ReferenceDescriptor
        {
            Assembly = type.Assembly,
            Namespace = type.Namespace,
        };
    }
}
