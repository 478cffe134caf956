/*
 * Plugs into Compare-Net-Objects as a type comparer that claims only pairs whose runtime types are
 * both exactly T. It records a difference when T's default equality says the two values differ.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    /// <summary>
    /// Type equality here is exact, so a subclass of T does not match and is left to other
    /// comparers.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2) => type1 == ComparedType && type2 == ComparedType;

    public override void CompareType(CompareParms parms)
    {
        T object1;

        // If either side is null, nothing is recorded here, even when only one side is null.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        switch (parms.Object1)
        {
            case not T:
                return;

            default:
                object1 = (T)parms.Object1;
                break;
        }

        if (parms.Object2 is not T object2)
        {
            return;
        }

        // EqualityComparer<T>.Default uses IEquatable<T> when T implements it, otherwise
        // Object.Equals.
        if (Comparer.Equals(object1, object2))
        {
            return;
        }

        AddDifference(parms);
    }

    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
}
