/*
 * Plugs into CompareNetObjects as a comparer for exactly type T. It claims a pair only when both
 * runtime types equal T, then decides equality with T's default equality comparer instead of
 * walking members, and adds a difference when that comparer says the values are unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
namespace TordaLor.Services;
internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    where T : notnull
{
    private static readonly Type targetType = typeof(T);
    private static readonly IEqualityComparer<T> valueComparer = EqualityComparer<T>.Default;
    public ExactTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// Exact match only, so a subclass of T on either side is not claimed.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == targetType
               && type2 == targetType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        
        if (parms.Object1 is not T left || parms.Object2 is not T right)
        {
            return;
        }
        
        if (valueComparer.Equals(left, right))
        {
            return;
        }

        AddDifference(parms);
    }
}
