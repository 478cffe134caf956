/*
 * Hooks into the CompareNetObjects comparison pipeline so that values of exactly type T are
 * compared with EqualityComparer<T>.Default, adding a difference only when that comparer reports
 * them unequal.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DefaultEqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly System.Collections.Generic.IEqualityComparer<T> ValueComparer = System.Collections.Generic.EqualityComparer<T>.Default;

    public DefaultEqualityTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    /// <summary>
    /// Both sides must be exactly T; subclasses and other types fall through to other comparers.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2) { return type1 == ComparedType && type2 == ComparedType; }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side, or an object that is not a T, adds no difference here.
        if (parms.Object1 == null || parms.Object2 == null)
            return;

        if (!(parms.Object1 is T first))
            return;
        if (!(parms.Object2 is T second))
            return;

        if (ValueComparer.Equals(first, second))
            return;

        AddDifference(parms);
    }
}
