/*
 * Plugs into CompareNetObjects as a comparer for one type T. It matches only when both runtime
 * types are exactly T and records a difference only when EqualityComparer<T>.Default reports the
 * values unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class TypedValueComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);

    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public TypedValueComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // Pairs with a null side are skipped here, so this comparer records no difference for
        // them.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T left || parms.Object2 is not T right)
        {
            return;
        }

        if (ValueComparer.Equals(left, right))
        {
            return;
        }

        AddDifference(parms);
    }
}
