namespace TordaLor;

/// <summary>
/// One shared empty array per element type, for defaults of array properties.
/// </summary>
public static class ArrayEx<T>
{
    public static readonly T[] EmptyArray = Array.Empty<T>();
}
