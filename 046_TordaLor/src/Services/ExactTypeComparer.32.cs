/*
 * Adds a value-equality check for exactly one type T to the CompareNetObjects comparer pipeline,
 * reporting a difference when EqualityComparer<T>.Default finds the two values unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);

    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both runtime types must be exactly T, so a subclass of T, or T paired with another type,
        // is not claimed here.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side is skipped without adding a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is T first && parms.Object2 is T second && !ValueComparer.Equals(first, second))
        {
            AddDifference(parms);
        }
    }
}
