/*
 * Lets the object comparer decide equality for values whose runtime types are both exactly T by
 * using T's default equality. When both sides are non-null and of type T and the default comparer
 * says they differ, one difference is recorded through the base class.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericEqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparableType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
    
    public GenericEqualityTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both runtime types must equal T exactly, so a subclass of T on either side does not
        // match this comparer.
        return type1 == ComparableType && type2 == ComparableType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side returns without recording anything here, so a null against a
        // non-null value adds no difference in this method.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is not T value1)
        {
            return;
        }
        if (parms.Object2 is not T value2)
        {
            return;
        }

        if (Comparer.Equals(value1, value2))
        {
            return;
        }
        
        AddDifference(parms);
    }
}
