using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LorraLia.Memory;

/// <summary>
/// Maps types with their in-memory (unmanaged) layout: sizes and field offsets are those of the struct
/// as the runtime lays it out.
/// </summary>
public sealed class DefaultMemoryMapper : IMemoryMapper
{
    /// <summary>
    /// The field that expr reads, e.g. x => x.Size; a value-type field seen through the object
    /// conversion is unwrapped.
    /// </summary>
    public FieldInfo FieldOf<T>(Expression<Func<T, object>> expr)
    {
        var body = expr.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : expr.Body;
        if (body is not MemberExpression { Member: FieldInfo field })
        {
            throw new ArgumentException($"Expression {expr} does not read a field of {typeof(T)}");
        }

        return field;
    }

    public string NameOf<T>(Expression<Func<T, object>> expr)
    {
        return FieldOf(expr).Name;
    }

    public int OffsetOf<T>(Expression<Func<T, object>> expr)
    {
        return (int)Marshal.OffsetOf<T>(NameOf(expr));
    }

    public int SizeOf<T>()
    {
        return Unsafe.SizeOf<T>();
    }

    public void Write<T>(T value, Span<byte> destination) where T : unmanaged
    {
        MemoryMarshal.Write(destination, in value);
    }
}
