/*
 * Plugs into the CompareNetObjects pipeline so that values of exactly type T are judged by T's
 * default equality instead of member by member. IsTypeMatch claims a pair only when both types
 * equal T itself, not a subclass, and CompareType then adds a difference only when default
 * equality finds the two values unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly EqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;
    private static readonly Type type = typeof(T);

    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == type && type2 == type;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, or either is not a T, nothing is recorded here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        object o1 = parms.Object1;
        object o2 = parms.Object2;

        if (o1 is not T t1)
        {
            return;
        }

        if (o2 is not T t2)
        {
            return;
        }

        if (equalityComparer.Equals(t1, t2))
        {
            return;
        }

        AddDifference(parms);
    }
}
