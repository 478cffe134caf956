/*
 * Plugs into CompareNetObjects as a type comparer that compares TValue values with
 * EqualityComparer<TValue>.Default and records a difference only when that comparison says they
 * are not equal.
 */
using System.Collections;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ValueEqualityTypeComparer<TValue> : BaseTypeComparer
{
    private static readonly Type Type = typeof(TValue);
    private static readonly IEqualityComparer<TValue> Comparer = EqualityComparer<TValue>.Default;

    public ValueEqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type match only. Subclasses of TValue and the pairing of TValue with another type
        // are left to other comparers.
        return type1 == Type && type2 == Type;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, the method returns without recording any difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        TValue value1;
        TValue value2;
        {
            var object1 = parms.Object1;

            if (!(object1 is TValue))
            {
                return;
            }

            value1 = (TValue) object1;
        }
        {
            var object2 = parms.Object2;

            if (!(object2 is TValue))
            {
                return;
            }

            value2 = (TValue) object2;
        }
        // For a type that overrides Equals, such as one whose instances hold equal field values,
        // this returns true and nothing is recorded.
        if (Comparer.Equals(value1, value2))
        {
            return;
        }

        // add a difference
        AddDifference(parms);
    }
}
