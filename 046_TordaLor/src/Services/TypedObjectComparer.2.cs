/*
 * Plugs into CompareNetObjects as a type comparer for exactly T. It records a difference only when
 * both values are non-null T instances that the default equality comparer finds unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class TypedObjectComparer<T> : BaseTypeComparer
{
    private static readonly Type Type = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public TypedObjectComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both types must be exactly T. Derived types and mixed pairs are left to other comparers.
        return type1 == Type && type2 == Type;
    }

    public override void CompareType(CompareParms compareParams)
    {
        if (compareParams.Object1 == null || compareParams.Object2 == null)
        {
            // If either side is null, nothing is recorded here.
            return;
        }

        if (compareParams.Object1 is not T a || compareParams.Object2 is not T b)
        {
            return;
        }

        // EqualityComparer<T>.Default uses IEquatable<T> when T implements it, and Object.Equals
        // otherwise.
        if (Comparer.Equals(a, b))
        {
            return;
        }

        AddDifference(compareParams);
    }
}
