/*
 * Holds five read-only values: a product name, three GUID-named values and a channels value, each
 * of its own generic type. Equals, GetHashCode and ToString each cover all five fields in the same
 * order. Two registrations are equal only when every field matches under
 * EqualityComparer<T>.Default. The field order differs from ProductIdentity, which puts
 * productGuid second. The two types never equal each other, since the as-cast in Equals accepts
 * only this exact type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ProductRegistration<TProductName, TManufacturerGuid, TNameGuid, TProductGuid, TChannels>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TProductName productNameValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TManufacturerGuid manufacturerGuidValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TNameGuid nameGuidValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TProductGuid productGuidValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TChannels channelsValue;

    [DebuggerHidden]
    public ProductRegistration(TProductName productName, TManufacturerGuid manufacturerGuid, TNameGuid nameGuid, TProductGuid productGuid, TChannels channels)
    {
        productNameValue = productName;
        manufacturerGuidValue = manufacturerGuid;
        nameGuidValue = nameGuid;
        productGuidValue = productGuid;
        channelsValue = channels;
    }
    public TProductName ProductName
    {
        get
        {
            return productNameValue;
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
    public TProductGuid ProductGuid
    {
        get
        {
            return productGuidValue;
        }
    }
    public TChannels Channels
    {
        get
        {
            return channelsValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        ProductRegistration<TProductName, TManufacturerGuid, TNameGuid, TProductGuid, TChannels>? registration = other as ProductRegistration<TProductName, TManufacturerGuid, TNameGuid, TProductGuid, TChannels>;
        // If the channels value is a collection, the default comparer uses that type's own Equals.
        // Matching then depends on whether that type compares by content or by reference.
        return (this == registration) || (registration != null && EqualityComparer<TProductName>.Default.Equals(productNameValue, registration.productNameValue) && EqualityComparer<TManufacturerGuid>.Default.Equals(manufacturerGuidValue, registration.manufacturerGuidValue) && EqualityComparer<TNameGuid>.Default.Equals(nameGuidValue, registration.nameGuidValue) && EqualityComparer<TProductGuid>.Default.Equals(productGuidValue, registration.productGuidValue) && EqualityComparer<TChannels>.Default.Equals(channelsValue, registration.channelsValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Five hashes are folded: value = seed*K, then value = value*K + h for productName,
        // manufacturerGuid, nameGuid, productGuid and channels in turn, with K = -1521134295. This
        // order matches Equals and the constructor.
        return ((((unchecked(750690308 * -1521134295) + EqualityComparer<TProductName>.Default.GetHashCode(productNameValue)) * -1521134295 + EqualityComparer<TManufacturerGuid>.Default.GetHashCode(manufacturerGuidValue)) * -1521134295 + 
               EqualityComparer<TNameGuid>.Default.GetHashCode(nameGuidValue)) * -1521134295 + EqualityComparer<TProductGuid>.Default.GetHashCode(productGuidValue)) * -1521134295 + EqualityComparer<TChannels>.Default.GetHashCode(channelsValue);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string a = StringTable.GetString(12850);
        // There are five slots, from index 0 for productName through index 4 for channels. Each
        // null field is passed as null, so no ToString is called on it.
        object[] array = new object[5];
        TProductName obj = productNameValue;
        array[0] = ((obj != null) ? obj.ToString() : null);
        TManufacturerGuid obj2 = manufacturerGuidValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        TNameGuid obj3 = nameGuidValue;
        array[2] = ((obj3 != null) ? obj3.ToString() : null);
        TProductGuid obj4 = productGuidValue;
        array[3] = ((obj4 != null) ? obj4.ToString() : null);
        TChannels obj5 = channelsValue;
        array[4] = ((obj5 != null) ? obj5.ToString() : null);
        return string.Format(null, a, array);
    }
}
