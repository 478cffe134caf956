/*
 * Plugs into the CompareNetObjects comparison so that objects whose runtime types are both exactly
 * T are compared as single values with T's default equality, rather than member by member.
 */
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T>(
    KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : BaseTypeComparer(rootComparer)
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality is required, so subclasses of T or a T paired with another type are
        // left to other comparers.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // When either side is null this method records nothing.
        if (parms.Object1 != null && parms.Object2 != null)
        {
            if (parms.Object1 is T first && parms.Object2 is T second)
            {
                // A difference is recorded only when the default equality comparer reports the two
                // values unequal.
                if (!ValueComparer.Equals(first, second))
                {
                    AddDifference(parms);
                }
            }
        }
    }
}
