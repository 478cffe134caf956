/*
 * Lets CompareNetObjects compare values of exactly type T through EqualityComparer<T>.Default,
 * which uses T's IEquatable<T> or Equals override, instead of walking their members. When either
 * object is null or not a T, it returns without recording anything; otherwise unequal values add
 * one difference.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericEqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ObjectType = typeof(T);
    private static readonly EqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public GenericEqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality, so subclasses of T and pairs with one differing type fall through
        // to the other comparers.
        return type1 == ObjectType && type2 == ObjectType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        T Object1;
        if (parms.Object1 is not T)
        {
            return;
        }

        Object1 = (T) parms.Object1;


        T Object2;

        if (parms.Object2 is not T)
        {
            return;
        }

        Object2 = (T) parms.Object2;


        if (Comparer.Equals(Object1, Object2))
        {
            return;
        }

        AddDifference(parms);
    }
}
