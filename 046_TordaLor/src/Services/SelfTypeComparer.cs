/*
 * Makes CompareNetObjects treat T as one value rather than walking its members. When both sides
 * are exactly of type T, it compares them with T's default equality and records one difference if
 * they are unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class SelfTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type targetType = typeof(T);
    private static readonly IEqualityComparer<T> referenceComparer = EqualityComparer<T>.Default;
        
    public SelfTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// Both types must equal T exactly, so subclasses of T are not matched by this comparer.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == targetType && type2 == targetType;
    }
        
    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
            return;
        
        if (parms.Object1 is not T v1 ||
            parms.Object2  is not T v2)
        {
            return;
        }

        if (referenceComparer.Equals(v1, v2))
            return;
        AddDifference(parms);
    }
}
