/*
 * Treats a value of exactly type T as a single unit and compares it with T's own IEquatable
 * Equals. It claims a pair only when both runtime types are exactly T, so derived or mixed types
 * go to other comparers.
 */
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer where T : IEquatable<T>
{
    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type t1, Type t2)
    {
        return t1 == typeof(T) && t2 == typeof(T);
    }

    public override void CompareType(CompareParms parms)
    {
        T t = (T)parms.Object1;
        if (t.Equals((T)parms.Object2))
        {
            return;
        }
        // Any mismatch becomes one Difference at the current path, holding both values' ToString
        // text.
        Difference item = new()
        {
            PropertyName = parms.BreadCrumb,
            Object1 = parms.Object1,
            Object2 = parms.Object2,
            Object1Value = parms.Object1?.ToString() ?? "(null)",
            Object2Value = parms.Object2?.ToString() ?? "(null)",
            ChildPropertyName = ""
        };
        parms.Result.Differences.Add(item);
    }
}
