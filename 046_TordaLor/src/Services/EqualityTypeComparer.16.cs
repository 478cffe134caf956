/*
 * Plugs into CompareNetObjects as a type comparer for exact runtime type T, reporting a difference
 * when EqualityComparer<T>.Default finds both objects unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    public EqualityTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both sides must be exactly T; derived types do not match.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        T lhs;
        // With either side null, no difference is reported here.
        if (parms.Object1 == null || parms.Object2 == null)
            return;
        object o = parms.Object1;
        if (o is not T first) return;
        lhs = first;
        o = parms.Object2;
        if (o is not T rhs) return;

        if (ValueComparer.Equals(lhs, rhs))
            return;
        AddDifference(parms);
    }

    private static readonly Type ComparedType = typeof(T);

    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;
}
