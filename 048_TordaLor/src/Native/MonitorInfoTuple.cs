/*
 * Holds seven read-only values of separately chosen generic types, named DeviceName, Primary,
 * PageScale, SystemBounds, ScaledBounds, DpiX and DpiY, and treats two holders as equal when every
 * field matches. GetHashCode combines the same seven fields in the same order that Equals checks
 * them, which keeps equal instances on equal hashes when they are used as dictionary keys or set
 * members. ToString lists all seven values for logs and the debugger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TordaLor.Native;

internal sealed class MonitorInfoTuple<TDeviceName, TPrimary, TPageScale, TSystemBounds, TScaledBounds, TDpiX, TDpiY>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TDeviceName deviceName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TPrimary primary;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TPageScale pageScale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSystemBounds systemBounds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TScaledBounds scaledBounds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TDpiX dpiX;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TDpiY dpiY;

    /// <summary>
    /// The constructor stores each argument as given, with no validation, so null or default values
    /// are kept and later compare and hash like any other value; DebuggerHidden keeps the debugger
    /// from stepping into it.
    /// </summary>
    [DebuggerHidden]
    public MonitorInfoTuple(TDeviceName DeviceName, TPrimary Primary, TPageScale PageScale, TSystemBounds SystemBounds, TScaledBounds ScaledBounds, TDpiX DpiX, TDpiY DpiY)
    {
        deviceName = DeviceName;
        primary = Primary;
        pageScale = PageScale;
        systemBounds = SystemBounds;
        scaledBounds = ScaledBounds;
        dpiX = DpiX;
        dpiY = DpiY;
    }

    public TDeviceName DeviceName => deviceName;

    public TPrimary Primary => primary;

    public TPageScale PageScale => pageScale;

    public TSystemBounds SystemBounds => systemBounds;

    public TDpiX DpiX => dpiX;

    public TDpiY DpiY => dpiY;

    public TScaledBounds ScaledBounds => scaledBounds;

    [DebuggerHidden]
    public override bool Equals(object? obj)
    {
        // This is a reference comparison: the same instance returns true without touching the
        // fields.
        if (this != obj)
        {
            // The type test needs exactly the same seven type arguments, so a holder with equal
            // values but a different generic instantiation is unequal. The field checks then
            // short-circuit in the listed order, stopping at the first mismatch, and DpiY is
            // compared last.
            if (obj is
                MonitorInfoTuple<TDeviceName, TPrimary, TPageScale, TSystemBounds, TScaledBounds, TDpiX, TDpiY> other
                && EqualityComparer<TDeviceName>.Default.Equals(deviceName, other.deviceName)
                && EqualityComparer<TPrimary>.Default.Equals(primary, other.primary)
                && EqualityComparer<TPageScale>.Default.Equals(pageScale, other.pageScale)
                && EqualityComparer<TSystemBounds>.Default.Equals(systemBounds, other.systemBounds)
                && EqualityComparer<TScaledBounds>.Default.Equals(scaledBounds, other.scaledBounds)
                && EqualityComparer<TDpiX>.Default.Equals(dpiX, other.dpiX))
            {
                return EqualityComparer<TDpiY>.Default.Equals(dpiY, other.dpiY);
            }

            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each step multiplies the running value by the same constant and adds the next field's
        // hash, so field order matters. Two instances that swap values between two fields of the
        // same type will generally hash differently, even though each holds the same set of
        // values.
        return unchecked(((((((-1979447976 * -1521134295 + EqualityComparer<TDeviceName>.Default.GetHashCode(deviceName)) * -1521134295 +
                   EqualityComparer<TPrimary>.Default.GetHashCode(primary)) * -1521134295 +
                  EqualityComparer<TPageScale>.Default.GetHashCode(pageScale)) * -1521134295 +
                 EqualityComparer<TSystemBounds>.Default.GetHashCode(systemBounds)) * -1521134295 +
                EqualityComparer<TScaledBounds>.Default.GetHashCode(scaledBounds)) * -1521134295 +
               EqualityComparer<TDpiX>.Default.GetHashCode(dpiX)) * -1521134295 +
              EqualityComparer<TDpiY>.Default.GetHashCode(dpiY));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // The null-conditional calls turn a null field into a null string, which the interpolation
        // below prints as empty text instead of throwing.
        string? obj = this.deviceName?.ToString();
        string? obj2 = this.primary?.ToString();
        string? obj3 = this.pageScale?.ToString();
        string? obj4 = this.systemBounds?.ToString();
        string? obj5 = this.scaledBounds?.ToString();
        string? obj6 = this.dpiX?.ToString();
        string? obj7 = this.dpiY?.ToString();
        // The doubled braces print as literal braces. For example, a DeviceName of "A", a Primary
        // of true and a null PageScale give text that begins "{ DeviceName = A, Primary = True,
        // PageScale = , ...".
        return
            $"{{ DeviceName = {obj}, Primary = {obj2}, PageScale = {obj3}, SystemBounds = {obj4}, ScaledBounds = {obj5}, DpiX = {obj6}, DpiY = {obj7} }}";
    }
}
