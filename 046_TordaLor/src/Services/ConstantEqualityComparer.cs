/*
 * Plugs into the CompareNetObjects engine as a type comparer for T, recording a difference only
 * when two non-null values of exactly type T are unequal under the default equality comparer for
 * T.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ConstantEqualityComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparingType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ConstantEqualityComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    /// <summary>
    /// Matches only when both runtime types are exactly T, so pairs of subclasses fall through to
    /// other comparers.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparingType && type2 == ComparingType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null or is not a T, the method returns without adding a difference, so
        // such a pair counts as equal here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        T value1;
        T value2;

        {
            if (parms.Object1 is T actualObject1)
            {
                value1 = actualObject1;
            }
            else
            {
                return;
            }
        }

        {
            if (parms.Object2 is T actualObject2)
            {
                value2 = actualObject2;
            }
            else
            {
                return;
            }
        }

        if (ValueComparer.Equals(value1, value2))
        {
            return;
        }

        AddDifference(parms);
    }
}
