/*
 * Adds a type-specific rule to CompareNetObjects. When both compared values are exactly of type T,
 * they are tested with EqualityComparer<T>.Default, and a difference is recorded only when that
 * comparer reports them unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class TypedObjectComparer<T> : BaseTypeComparer
{
    private static readonly Type expectedType = typeof(T);

    private static readonly IEqualityComparer<T> ObjectsComparer = EqualityComparer<T>.Default;

    public TypedObjectComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // The types must equal T exactly, so instances of subclasses of T are not matched.
        return type1 == expectedType && type2 == expectedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // When either side is null, nothing is recorded by this comparer.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T val || parms.Object2 is not T val1)
        {
            return;
        }

        if (ObjectsComparer.Equals(val, val1))
        {
            return;
        }

        AddDifference(parms);
    }
}
