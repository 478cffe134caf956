/*
 * Adds a CompareNetObjects rule for type T: when both values are exactly T, T's default equality
 * comparer decides, and a difference is recorded only when it reports them unequal.
 */
using System;

using System.Collections.Generic;




using KellermanSoftware.CompareNetObjects;

using KellermanSoftware.CompareNetObjects.TypeComparers;



namespace TordaLor.Services;



internal sealed class EquatableTypeComparer<T> : BaseTypeComparer

{

private static readonly Type Type = typeof(T);

private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;



public EquatableTypeComparer(RootComparer comparer)

: base(comparer)

{

}



public override bool IsTypeMatch(Type type1, Type type2)

{

// Both sides must match exactly, so a subclass of T does not match.
return type1 == Type && type2 == Type;

}



public override void CompareType(CompareParms parms)

{

if (parms.Object1 == null || parms.Object2 == null)

{

return;

}

var obj1 = parms.Object1;

if (obj1 is not T v1)

{

return;

}



var obj2 = parms.Object2;



if (obj2 is not T v2)

{

return;

}



if (Comparer.Equals(v1, v2))

{

return;

}

base.AddDifference(parms);

}

}
