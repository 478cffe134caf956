/*
 * Supplies a CompareNetObjects type rule that claims a pair only when both runtime types are
 * exactly T. It compares the two values with T's default equality and records a difference only
 * when they are unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) 
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // The match is exact, so a subclass of T is not claimed by this rule.
        return ComparedType == type1 && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this rule records nothing.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T val1)
        {
            return;
        }

        if (parms.Object2 is not T val2)
        {
            return;
        }

        if (Comparer.Equals(val1, val2))
        {
            return;
        }
        
        AddDifference(parms);
    }
}
