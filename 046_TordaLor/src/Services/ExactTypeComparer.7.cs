/*
 * Acts as a CompareNetObjects type comparer that claims only pairs whose runtime types are both
 * exactly T, not subclasses. It records a difference whenever EqualityComparer<T>.Default says the
 * two values are unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> EqualityComparer = System.Collections.Generic.EqualityComparer<T>.Default;
        
    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TargetType && 
               type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer records nothing.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }
        
        if (parms.Object1 is not T obj1 ||
            parms.Object2 is not T obj2)
        {
            return;
        }

        if (EqualityComparer.Equals(obj1, obj2))
        {
            return;
        }

        AddDifference(parms);
    }
}
