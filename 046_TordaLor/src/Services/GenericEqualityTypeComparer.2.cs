/*
 * Plugs into CompareNetObjects so that two values whose types are both exactly T are compared with
 * T's default equality, not member by member. An unequal pair adds one difference to the current
 * comparison.
 */
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class GenericEqualityTypeComparer<T> : KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer
{
    private static readonly Type TargetType = typeof (T);

    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
    
    public GenericEqualityTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // A derived type does not match; both sides must be exactly T.
        return (type1 == TargetType) && (type2 == TargetType);
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // A null on either side adds no difference here.
        if ((parms.Object1 is null) || (parms.Object2 is null))
        {
            return;
        }

        if (!(parms.Object1 is T object1))
        {
            return;
        }

        if (!(parms.Object2 is T object2))
        {
            return;
        }

        if (Comparer.Equals(object1, object2))
        {
            return;
        }

        AddDifference(parms);
    }
}
