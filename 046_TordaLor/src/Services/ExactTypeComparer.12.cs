/*
 * Plugs into CompareNetObjects as a type comparer that takes over only when both compared objects
 * are exactly of type T, and records a difference when EqualityComparer<T>.Default says they are
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    /// <summary>
    /// Cached once per closed generic type, so each T used gets its own type and comparer.
    /// </summary>
    private static readonly Type ComparableType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality, so a subclass of T on either side does not match this comparer.
        return (type1 == ComparableType) && (type2 == ComparableType);
    }

    public override void CompareType(CompareParms compareParms)
    {
        // If either side is null, including only one, nothing is recorded here.
        if (compareParms.Object1 == null || compareParms.Object2 == null)
        {
            return;
        }

        T converted1;
        var object1 = compareParms.Object1;
        if (object1 is T converted1Cast)
        {
            converted1 = converted1Cast;
        }
        else
        {
            return;
        }

        T converted2;
        var object2 = compareParms.Object2;
        if (object2 is T converted2Cast)
        {
            converted2 = converted2Cast;
        }
        else
        {
            return;
        }

        // The default comparer uses IEquatable<T> when T implements it, otherwise Object.Equals.
        if (Comparer.Equals(converted1, converted2))
        {
            return;
        }

        AddDifference(compareParms);
    }
}
