/*
 * Pairs a device value with a friendly-name value of any types, both read-only after construction.
 * Pairs are compared, hashed and printed by content rather than by reference, so two separately
 * built pairs with equal parts are equal and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class DeviceNamePair<TDevice, TFriendlyName>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TDevice deviceValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFriendlyName friendlyNameValue;

    [DebuggerHidden]
    public DeviceNamePair(TDevice device, TFriendlyName friendlyName)
    {
        deviceValue = device;
        friendlyNameValue = friendlyName;
    }
    public TDevice device
    {
        get
        {
            return deviceValue;
        }
    }
    public TFriendlyName FriendlyName
    {
        get
        {
            return friendlyNameValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        DeviceNamePair<TDevice, TFriendlyName>? pair = other as DeviceNamePair<TDevice, TFriendlyName>;
        // Both parts must match under the default comparer, device first. Any argument that is not
        // a DeviceNamePair, including null, yields false.
        return (this == pair) || (pair != null && EqualityComparer<TDevice>.Default.Equals(this.deviceValue, pair.deviceValue) && EqualityComparer<TFriendlyName>.Default.Equals(this.friendlyNameValue, pair.friendlyNameValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        return (unchecked(1378106994 * -1521134295) + EqualityComparer<TDevice>.Default.GetHashCode(this.deviceValue)) * -1521134295 + EqualityComparer<TFriendlyName>.Default.GetHashCode(this.friendlyNameValue);
    }
    [DebuggerHidden]
    public override string ToString()
    {
        string a = StringTable.GetString(12750);
        object[] array = new object[2];
        TDevice obj = this.deviceValue;
        // Null parts are passed as null instead of calling ToString on them, and string.Format
        // prints an empty segment for them.
        array[0] = ((obj != null) ? obj.ToString() : null);
        TFriendlyName obj2 = this.friendlyNameValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        return string.Format(null, a, array);
    }
}
