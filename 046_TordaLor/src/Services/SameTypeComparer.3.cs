/*
 * Plugs into the CompareNetObjects comparison pipeline for pairs whose runtime types are both
 * exactly T, and decides equality with T's default equality comparer, recording a difference only
 * when that comparer reports the two values unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class SameTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public SameTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type match, so subclasses of T, or a T paired with another type, fall through to
        // other comparers.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // When either side is null, this comparer records nothing.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T left || parms.Object2 is not T right)
        {
            return;
        }

        if (Comparer.Equals(left, right))
        {
            return;
        }

        AddDifference(parms);
    }
}
