/*
 * Plugs a per-type check into CompareNetObjects: when both objects have type T, the default
 * equality comparer for T decides, and a difference is recorded only when they are unequal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public EqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Only an exact match counts, so a subclass of T on either side is left to other
        // comparers.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
            return;
        // Null values or values that are not a T record no difference here.
        if (!(parms.Object1 is T obj1) || !(parms.Object2 is T obj2)) return;
        if (Comparer.Equals(obj1, obj2))
            return;

        AddDifference(parms);
    }
}
