/*
 * Plugs into CompareNetObjects to compare values of exactly type T using
 * EqualityComparer<T>.Default, and records a difference only when the two values are unequal.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type s_typeKey = typeof(T);
    private static readonly IEqualityComparer<T> s_valueComparer = EqualityComparer<T>.Default;

    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both sides must be exactly T, so a derived type or a pair of two different types does
        // not match this comparer.
        return type1 == s_typeKey && type2 == s_typeKey;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, the method records nothing and returns.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        T? key1;
        T? key2;
        
        if (parms.Object1 is T tkey1 && parms.Object2 is T tkey2)
        {
            key1 = tkey1;
            key2 = tkey2;
        }
        else
        {
            return;
        }

        if (s_valueComparer.Equals(key1, key2))
        {
            return;
        }

        AddDifference(parms);
    }
}
