/*
 * Plugs an exact-type equality check into CompareNetObjects: a pair is claimed only when both
 * runtime types equal T itself, not a subtype, and a difference is recorded when
 * EqualityComparer<T>.Default says the values differ. A null on either side, or an object that is
 * not a T, returns without recording anything.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        T first = default(T);
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        T second;
        if (parms.Object1 is T && parms.Object2 is T)
        {
            first = (T)parms.Object1;
            second = (T)parms.Object2;
        }
        else
        {
            return;
        }

        if (!ValueComparer.Equals(first, second))
        {
            AddDifference(parms);
        }
    }
}
