/*
 * Lets CompareNetObjects judge values of type T with one equality check rather than walking their
 * members: a difference is added only when both sides are T instances that
 * EqualityComparer<T>.Default finds unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EquatableTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);

    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public EquatableTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Matches only when both types are exactly T; subclasses of T do not match.
        if ((type1 == ComparedType) & (type2 == ComparedType))
        {
            return true;
        }

        return false;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side returns without adding a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (!(parms.Object1 is T first) || !(parms.Object2 is T second))
        {
            return;
        }

        if (!Comparer.Equals(first, second))
        {
            AddDifference(parms);
        }
    }
}
