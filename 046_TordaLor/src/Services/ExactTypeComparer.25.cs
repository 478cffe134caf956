/*
 * Plugs a comparer for one exact type T into the object comparison library. It compares two values
 * with T's default equality and records a difference when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TypeInfo = typeof(T);
    private static readonly IEqualityComparer<T> EqualityComparer = System.Collections.Generic.EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// Matches only when both runtime types equal T exactly, so subclasses and mixed pairs of types
    /// are left to other comparers.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TypeInfo && type2 == TypeInfo;
    }

    /// <summary>
    ///     Compare two objects
    /// </summary>
    /// <param name="parms"></param>
    public override void CompareType(CompareParms parms)
    {
        // If either side is null, the method returns without recording any difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        var obj1 = parms.Object1;
        var obj2 = parms.Object2;

        switch (obj1)
        {
            case T val1 when obj2 is T val2:
            {
                if (!EqualityComparer.Equals(val1, val2))
                {
                    AddDifference(parms);
                }

                return;
            }
            default:
                return;
        }
    }
}
