/*
 * A CompareNetObjects type comparer for values whose two types are both exactly T. It compares
 * them with EqualityComparer<T>.Default and records a difference only when that reports them
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TypedValueComparer<T> : BaseTypeComparer
{
    private static readonly Type typeParameterType = typeof(T);
    private static readonly IEqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;
    
    public TypedValueComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }
    
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality: a subtype of T on either side does not match.
        return type1 == typeParameterType && type2 == typeParameterType;
    }
    
    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer records no difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        
        if (parms.Object1 is not T value1 || parms.Object2 is not T value2)
        {
            return;
        }
        
        if (equalityComparer.Equals(value1, value2))
        {
            return;
        }
        
        // Records the mismatch on the comparison result carried by parms.
        base.AddDifference(parms);
    }
}
