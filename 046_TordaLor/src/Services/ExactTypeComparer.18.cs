/*
 * A CompareNetObjects type comparer that claims only pairs whose runtime types are both exactly T
 * and judges them with T's default equality comparer. IsTypeMatch selects the pair, then
 * CompareType adds a difference only when both objects are non-null T values that the comparer
 * finds unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly System.Collections.Generic.IEqualityComparer<T> Comparer = System.Collections.Generic.EqualityComparer<T>.Default;

    public ExactTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(System.Type type1, System.Type type2)
    {
        // Plain type equality, so a subtype of T on either side does not match and is left to
        // other comparers.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        T first;
        T second;

        // A null on either side, even on one side only, records no difference here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        var object1 = parms.Object1;
        if (!(object1 is T))
        {
            return;
        }

        first = (T)object1;
        var object2 = parms.Object2;
        if (!(object2 is T))
        {
            return;
        }

        second = (T)object2;
        // Equal values return early, so only unequal pairs reach AddDifference.
        if (Comparer.Equals(first, second))
        {
            return;
        }

        base.AddDifference(parms);
    }
}
