/*
 * Lets the CompareNetObjects engine compare values of one exact type T as a whole, using T's
 * default equality instead of walking its members, and records one difference when they are
 * unequal.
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
        // This is an exact type match, so subclasses of T, or T paired with another type, are left
        // to other comparers.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer records nothing.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        T value;
        if (parms.Object1 is not T)
        {
            return;
        }

        value = (T)parms.Object1;
        T value2;
        if (parms.Object2 is not T)
        {
            return;
        }

        value2 = (T)parms.Object2;
        if (!ValueComparer.Equals(value, value2))
        {
            AddDifference(parms);
        }
    }

    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;
}
