/*
 * Checks two values of one exact type for equality for the CompareNetObjects library. The library
 * asks IsTypeMatch whether this comparer handles a pair of types, then calls CompareType, which
 * records a difference only when both values are non-null T instances that
 * EqualityComparer<T>.Default finds unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TypeA = typeof(T);

    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both runtime types must equal T exactly, so subclasses or a pair mixing T with another
        // type are left to other comparers.
        return type1 == TypeA && type2 == TypeA;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // If either side is null, the method returns without recording any difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        T val1, val2;

        switch (parms.Object1)
        {
            // A value that fails the T pattern also ends the comparison with no difference added.
            case T val:
                val1 = val;
                break;
            default:
                return;
        }

        switch (parms.Object2)
        {
            case T val:
                val2 = val;
                break;
            default:
                return;
        }

        if (Comparer.Equals(val1, val2))
        {
            return;
        }

        AddDifference(parms);
    }
}
