/*
 * Lets CompareNetObjects compare values whose runtime type is exactly TClass with the default
 * equality comparer of TClass, recording one difference when they are unequal. Subclasses and
 * other types do not match and are left to the other comparers.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<TClass> : BaseTypeComparer
{
    private static readonly Type Type = typeof(TClass);
    private static readonly IEqualityComparer<TClass> Comparer = EqualityComparer<TClass>.Default;
    
    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == Type && type2 == Type;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer returns without recording a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not TClass left)
        {
            return;
        }

        if (parms.Object2 is not TClass right)
        {
            return;
        }

        if (Comparer.Equals(left, right))
        {
            return;
        }
        
        AddDifference(parms);
    }
}
