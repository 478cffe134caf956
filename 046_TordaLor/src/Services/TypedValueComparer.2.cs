/*
 * Plugs into CompareNetObjects to compare values whose types are exactly T, using
 * EqualityComparer<T>.Default. It records a difference only when both sides are non-null T values
 * that are unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class TypedValueComparer<T> : BaseTypeComparer
{
    private static readonly Type BaseType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public TypedValueComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both types must equal T exactly, so a type derived from T does not match.
        return type1 == BaseType && type2 == BaseType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side returns without recording any difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T val)
        {
            return;
        }

        if (parms.Object2 is not T val2)
        {
            return;
        }

        if (Comparer.Equals(val, val2))
        {
            return;
        }

        AddDifference(parms);
    }
}
