/*
 * Compares values of exactly type T with the default equality comparer and adds a difference only
 * when both are T and unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class TypedObjectComparer<T> : BaseTypeComparer
{
    public TypedObjectComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Requires both types to equal T exactly, so derived types do not match.
        return type1 == TypeToMatch && type2 == TypeToMatch;
    }


    public override void CompareType(CompareParms parms)
    {
        // A null on either side adds no difference here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T val1 || parms.Object2 is not T val2)
        {
            return;
        }

        // The default comparer uses IEquatable<T> when T implements it, else Object.Equals.
        if (EqualityComparer.Equals(val1, val2))
        {
            return;
        }

        AddDifference(parms);
    }

    private static readonly Type TypeToMatch = typeof(T);
    private static readonly IEqualityComparer<T> EqualityComparer = System.Collections.Generic.EqualityComparer<T>.Default;
}
