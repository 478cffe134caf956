/*
 * Plugs into the CompareNetObjects pipeline for one exact type. When both values have runtime type
 * TProxy, they are compared with that type's default equality comparer, and a difference is
 * recorded only when that comparer reports them unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;


namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<TProxy>(RootComparer rootComparer) : BaseTypeComparer(rootComparer)
    {
	    // ReSharper disable once StaticMemberInGenericType
	    private static readonly Type OriginalComparer = typeof(TProxy);
	    private static readonly IEqualityComparer<TProxy> ValueComparer = EqualityComparer<TProxy>.Default;


	    public override bool IsTypeMatch(Type type1, Type type2)
	    {
		    // Exact type match only, so subclasses of TProxy are not claimed by this comparer.
		    return type1 == OriginalComparer && type2 == OriginalComparer;
	    }

	    public override void CompareType(CompareParms parms)
	    {
		    // A null on either side records no difference here, so the pair is left alone.
		    if (parms.Object1 == null || parms.Object2 == null)
		    {
			    return;
		    }

		    TProxy val1;

		    var val1Obj = parms.Object1;
		    if (val1Obj is TProxy val1Proxy)
		    {
			    val1 = val1Proxy;
		    }
		    else
		    {
			    return;
		    }

		    if (parms.Object2 is not TProxy val2)
		    {
			    return;
		    }

		    if (ValueComparer.Equals(val1, val2))
		    {
			    return;
		    }

		    AddDifference(parms);
	    }
    }
}
