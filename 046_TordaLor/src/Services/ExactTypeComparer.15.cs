/*
 * Compares two values for a CompareNetObjects comparison using the default equality of T, and is
 * matched only when both runtime types are exactly T, not derived types. When either value is null
 * or not a T, it records nothing; otherwise unequal values add one difference through the base
 * class.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type Type = typeof(T);
    private static readonly IEqualityComparer<T> Equalizer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        var result = type1 == Type && type2 == Type;
        return result;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T value1 || parms.Object2 is not T value2)
        {
            return;
        }

        var equals = Equalizer.Equals(value1, value2);
        if (equals)
        {
            return;
        }

        AddDifference(parms);
    }
}
