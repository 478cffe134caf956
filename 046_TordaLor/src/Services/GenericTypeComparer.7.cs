/*
 * Fits a per-type rule into the CompareNetObjects engine: when both runtime types are exactly T,
 * the two values are compared with T's default equality comparer, and a difference is recorded
 * only when they are unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Only an exact match counts, so subclasses of T are not handled by this comparer.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side records no difference here, even if the other side is not null.
        if (parms.Object1 == null || parms.Object2 == null)
            return;
        if (parms.Object1 is not T a || parms.Object2 is not T b)
        {
            return;
        }

        if (ValueComparer.Equals(a, b))
            return;
        AddDifference(parms);
    }
}
