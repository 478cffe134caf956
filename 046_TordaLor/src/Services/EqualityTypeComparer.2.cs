/*
 * Acts as a CompareNetObjects type comparer for exactly type T, deciding equality with
 * EqualityComparer<T>.Default instead of walking members. IsTypeMatch claims a pair only when both
 * types equal T, and CompareType records a difference only when both values are non-null T
 * instances that the default comparer finds unequal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    /// <summary>
    /// Initializes a new instance of the comparer.
    /// </summary>
    /// <param name="rootComparer">Used for recursion</param>
    public EqualityTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// Is this type supported?
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality: a subclass of T does not match.
        return type1 == TargetType && type2 == TargetType;
    }

    [SuppressMessage("Style", "IDE0042:Деконструкция переменной")]
    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // A null on either side is skipped, so null-versus-value is never reported by this
        // comparer.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T val1 || parms.Object2 is not T val2)
        {
            return;
        }

        if (ValueComparer.Equals(val1, val2))
        {
            return;
        }

        AddDifference(parms);
    }

    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;
}
