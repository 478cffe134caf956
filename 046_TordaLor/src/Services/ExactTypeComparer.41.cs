/*
 * Plugs into the CompareNetObjects pipeline to compare values of exactly type T with the default
 * equality comparer of T, and records a difference only when both sides are non-null T values that
 * compare unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetTypeStatic = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both runtime types must equal T exactly, so subclasses of T are left to other comparers.
        return type1 == TargetTypeStatic && type2 == TargetTypeStatic;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side returns without recording any difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T val)
        {
            return;
        }

        if (parms.Object2 is not T val2)
        {
            return;
        }

        if (Comparer.Equals(val, val2))
        {
            return;
        }

        AddDifference(parms);
    }
}
