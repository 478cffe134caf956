/*
 * Serializes an unmanaged value into a new array sized by the mapper's SizeOf.
 */
using System.Linq.Expressions;

namespace LorraLia.Memory.Scaffolding;

public static class MemoryMapperExtensions
{
    public static byte[] WriteToArray<T>(this IMemoryMapper mapper, T value) where T : unmanaged
    {
        var buffer = new byte[mapper.SizeOf<T>()];
        mapper.Write(value, buffer);
        return buffer;
    }
}
