/*
 * Compares two values whose runtime types are both exactly T, using T's default equality comparer,
 * as a type comparer plugged into CompareNetObjects. IsTypeMatch decides whether this comparer
 * handles a pair, and CompareType records a difference only when both values are non-null T
 * instances that compare unequal.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class SameTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type MyType = typeof(T);
    private static readonly System.Collections.Generic.IEqualityComparer<T> MyTypeComparer = System.Collections.Generic.EqualityComparer<T>.Default;

    public SameTypeComparer(RootComparer rootComparer): base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Matches exact types only, so a subclass of T is not matched.
        return type1 == MyType && type2 == MyType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, the method returns without recording a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        T first;
        if (parms.Object1 is not T object1)
        {
            return;
        }
        first = object1;
        if (parms.Object2 is not T object2)
        {
            return;
        }

        if (MyTypeComparer.Equals(first, object2))
        {
            return;
        }
        AddDifference(parms);
    }
}
