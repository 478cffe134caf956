/*
 * A CompareNetObjects type comparer that takes over only when both compared types are exactly
 * TEntity and decides equality with the default equality comparer for TEntity. It records a
 * difference only when two non-null values are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<TEntity> : BaseTypeComparer
{
    private static readonly Type Type = typeof(TEntity);
    private static readonly IEqualityComparer<TEntity> Comparer = EqualityComparer<TEntity>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Uses exact type equality, so subclasses of TEntity or an object paired with another type
        // fall through to other comparers.
        return type1 == Type && type2 == Type;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer returns without recording a difference.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is not TEntity obj1Typed)
        {
            return;
        }

        if (parms.Object2 is not TEntity obj2Typed)
        {
            return;
        }

        // Check if both objects equal if so we are done
        if (Comparer.Equals(obj1Typed, obj2Typed))
        {
            return;
        }

        // Reached only when the default Equals found the two values unequal.
        AddDifference(parms);
    }
}
