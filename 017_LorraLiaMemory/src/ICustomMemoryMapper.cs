/*
 * Mapper whose field offsets can be set explicitly, either by FieldInfo or by member expression.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace LorraLia.Memory;

public interface ICustomMemoryMapper : IMemoryMapper
{
    void SetOffset(FieldInfo member, int offset);

    void SetOffset<T>(Expression<Func<T, object>> expr, int offset);
}
