/*
 * Holds four read-only values, a name and three GUID-named values, each of its own generic type,
 * and treats the four as one value. Equals requires all four to match, GetHashCode folds all four
 * into one int, and ToString formats all four into one string. The fields are set only by the
 * constructor. A hash taken once therefore stays valid while the instance is used as a key, as
 * long as the field objects themselves do not change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ProductIdentity<TName, TProductGuid, TManufacturerGuid, TNameGuid>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TName nameValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TProductGuid productGuidValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TManufacturerGuid manufacturerGuidValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TNameGuid nameGuidValue;

    [DebuggerHidden]
    public ProductIdentity(TName name, TProductGuid productGuid, TManufacturerGuid manufacturerGuid, TNameGuid nameGuid)
    {
        nameValue = name;
        productGuidValue = productGuid;
        manufacturerGuidValue = manufacturerGuid;
        nameGuidValue = nameGuid;
    }
    public TName Name
    {
        get
        {
            return nameValue;
        }
    }
    public TProductGuid ProductGuid
    {
        get
        {
            return productGuidValue;
        }
    }
    public TManufacturerGuid ManufacturerGuid
    {
        get
        {
            return manufacturerGuidValue;
        }
    }
    public TNameGuid NameGuid
    {
        get
        {
            return nameGuidValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        ProductIdentity<TName, TProductGuid, TManufacturerGuid, TNameGuid>? identity = other as ProductIdentity<TName, TProductGuid, TManufacturerGuid, TNameGuid>;
        // The comparison runs name, productGuid, manufacturerGuid and nameGuid in that order and
        // stops at the first mismatch.
        return (this == identity) || (identity != null && EqualityComparer<TName>.Default.Equals(this.nameValue, identity.nameValue) && EqualityComparer<TProductGuid>.Default.Equals(this.productGuidValue, identity.productGuidValue) && EqualityComparer<TManufacturerGuid>.Default.Equals(this.manufacturerGuidValue, identity.manufacturerGuidValue) && EqualityComparer<TNameGuid>.Default.Equals(this.nameGuidValue, identity.nameGuidValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The same multiply-then-add step repeats for each field: start from seed*K, then for each
        // of the four fields set value = value*K + fieldHash, with K = -1521134295. Adding a field
        // means extending both this chain and Equals.
        return (((unchecked(1062080507 * -1521134295) + EqualityComparer<TName>.Default.GetHashCode(this.nameValue)) * -1521134295 + EqualityComparer<TProductGuid>.Default.GetHashCode(this.productGuidValue)) * -1521134295 + 
               EqualityComparer<TManufacturerGuid>.Default.GetHashCode(this.manufacturerGuidValue)) * -1521134295 + EqualityComparer<TNameGuid>.Default.GetHashCode(this.nameGuidValue);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string a = StringTable.GetString(13234);
        // Slots 0 to 3 follow declaration order. The format string from StringTable decides which
        // of them appear and where.
        object[] array = new object[4];
        TName obj = this.nameValue;
        array[0] = ((obj != null) ? obj.ToString() : null);
        TProductGuid obj2 = this.productGuidValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        TManufacturerGuid obj3 = this.manufacturerGuidValue;
        array[2] = ((obj3 != null) ? obj3.ToString() : null);
        TNameGuid obj4 = this.nameGuidValue;
        array[3] = ((obj4 != null) ? obj4.ToString() : null);
        return string.Format(null, a, array);
    }
}
