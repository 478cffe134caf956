/*
 * Describes struct layout: resolves a member expression to its field, name and byte offset, gives
 * type sizes, and serializes unmanaged values into byte spans.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace LorraLia.Memory;

public interface IMemoryMapper
{
    FieldInfo FieldOf<T>(Expression<Func<T, object>> expr);
        
    string NameOf<T>(Expression<Func<T, object>> expr);

    int OffsetOf<T>(Expression<Func<T, object>> expr);

    int SizeOf<T>();

    void Write<T>(T value, Span<byte> destination) where T : unmanaged;
}
