/*
 * Stores seven values fixed at construction in readonly fields and exposes each through a
 * read-only property. Equals compares them field by field, and GetHashCode folds them into one
 * number. ToString formats them with a format string taken from StringTable. All three walk the
 * fields in declaration order. No member changes state, so an instance's equality and hash stay
 * fixed as long as the stored values themselves do not change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

/// <summary>
/// There are seven unconstrained type parameters, one per field. Both sides must use the same
/// closed instantiation for Equals to succeed.
/// </summary>
internal sealed class MonitorInfo<TDeviceName, TPrimary, TPageScale, TSystemBounds, TScaledBounds, TDpiX, TDpiY>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TDeviceName deviceName;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TPrimary primary;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TPageScale pageScale;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TSystemBounds systemBounds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TScaledBounds scaledBounds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TDpiX dpiX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TDpiY dpiY;
    public TDeviceName DeviceName
    {
        get
        {
            return deviceName;
        }
    }
    
    public TPrimary Primary
    {
        get
        {
            return primary;
        }
    }
    
    public TPageScale PageScale
    {
        get
        {
            return pageScale;
        }
    }
    
    public TSystemBounds SystemBounds
    {
        get
        {
            return systemBounds;
        }
    }
    
    public TScaledBounds ScaledBounds
    {
        get
        {
            return scaledBounds;
        }
    }
    
    public TDpiX DpiX
    {
        get
        {
            return dpiX;
        }
    }
    
    public TDpiY DpiY
    {
        get
        {
            return dpiY;
        }
    }
    
    /// <summary>
    /// Arguments are stored as given, in parameter-list order. Nothing is validated, so nulls and
    /// any range of values are accepted.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public MonitorInfo(TDeviceName deviceNameValue, TPrimary primaryValue, TPageScale pageScaleValue, TSystemBounds systemBoundsValue, TScaledBounds scaledBoundsValue, TDpiX dpiXValue, TDpiY dpiYValue)
    {
        deviceName = deviceNameValue;
        primary = primaryValue;
        pageScale = pageScaleValue;
        systemBounds = systemBoundsValue;
        scaledBounds = scaledBoundsValue;
        dpiX = dpiXValue;
        dpiY = dpiYValue;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The cast yields null when obj is null or of any other type, including a MonitorInfo with
        // different type arguments.
        MonitorInfo<TDeviceName, TPrimary, TPageScale, TSystemBounds, TScaledBounds, TDpiX, TDpiY> other = obj as MonitorInfo<TDeviceName, TPrimary, TPageScale, TSystemBounds, TScaledBounds, TDpiX, TDpiY>;


        bool result;
        // This is a reference check. Comparing an instance with itself returns true without
        // touching the fields.
        if (this != other)
        {
            bool hasOther;
            // hasOther records non-null. If all seven comparisons pass, it is returned as true.
            if (hasOther = (other != null))
            {
                // Checks run in field order and return false at the first mismatch, so later
                // comparers are never called. Two null fields compare equal under
                // EqualityComparer.Default.
                if (!EqualityComparer<TDeviceName>.Default.Equals(deviceName, other.deviceName))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TPrimary>.Default.Equals(primary, other.primary))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TPageScale>.Default.Equals(pageScale, other.pageScale))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TSystemBounds>.Default.Equals(systemBounds, other.systemBounds))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TScaledBounds>.Default.Equals(scaledBounds, other.scaledBounds))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TDpiX>.Default.Equals(dpiX, other.dpiX))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TDpiY>.Default.Equals(dpiY, other.dpiY))
                {
                    result = false;
                    return result;
                }
            }
            result = hasOther;
        }
        else
        {
            result = true;
        }
        return result;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Each step computes h = h * -1521134295 + hash(field), starting from the seed times the
        // multiplier. Each field ends up at a different power of the multiplier, so swapping two
        // fields with different hashes generally changes the result. The later multiplications
        // wrap on overflow unless the build checks arithmetic.
        return ((((((unchecked(-1979447976 * -1521134295) + EqualityComparer<TDeviceName>.Default.GetHashCode(deviceName)) * -1521134295 + EqualityComparer<TPrimary>.Default.GetHashCode(primary)) * -1521134295 + EqualityComparer<TPageScale>.Default.GetHashCode(pageScale)) * -1521134295 + EqualityComparer<TSystemBounds>.Default.GetHashCode(systemBounds)) * -1521134295 + EqualityComparer<TScaledBounds>.Default.GetHashCode(scaledBounds)) * -1521134295 + EqualityComparer<TDpiX>.Default.GetHashCode(dpiX)) * -1521134295 + EqualityComparer<TDpiY>.Default.GetHashCode(dpiY);
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Each field becomes its ToString text, or null if the field is null. string.Format writes
        // a null argument as empty text, and the null provider applies the current culture.
        return string.Format(null, StringTable.GetString(4187), new object[]
        {
            (deviceName == null) ? null : deviceName.ToString(),
            (primary == null) ? null : primary.ToString(),
            (pageScale == null) ? null : pageScale.ToString(),
            (systemBounds == null) ? null : systemBounds.ToString(),
            (scaledBounds == null) ? null : scaledBounds.ToString(),
            (dpiX == null) ? null : dpiX.ToString(),
            (dpiY == null) ? null : dpiY.ToString()
        });
    }
}
