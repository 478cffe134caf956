using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable value holder for a UTC reading, a local reading and the local time zone. Equality and
/// hashing cover all three fields.
/// </summary>
internal sealed class TimeSnapshot<TUtcNow, TNow, TTimeZoneLocal>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TUtcNow utcNow;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TNow now;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TTimeZoneLocal timeZoneLocal;

    /// <summary>
    /// Gets the UtcNow
    /// </summary>
    public TUtcNow UtcNow
    {
        get
        {
            return utcNow;
        }
    }
    /// <summary>
    /// Gets the Now
    /// </summary>
    public TNow Now
    {
        get
        {
            return now;
        }
    }
    /// <summary>
    /// Gets the TimeZoneLocal
    /// </summary>
    public TTimeZoneLocal TimeZoneLocal
    {
        get
        {
            return timeZoneLocal;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSnapshot{TUtcNow, TNow, TTimeZoneLocal}"/> class.
    /// </summary>
    [DebuggerHidden]
    public TimeSnapshot(TUtcNow utcNow, TNow now, TTimeZoneLocal timeZoneLocal)
    {
        this.utcNow = utcNow;
        this.now = now;
        this.timeZoneLocal = timeZoneLocal;
    }

    /// <summary>
    /// Checks whether the specified instance is equal to the another instance.
    /// </summary>
    /// <param name="obj">The instance to check.</param>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Only an instance with identical type arguments can match. Null or any other type ends
        // with false at the other != null check.
        var other = obj as TimeSnapshot<TUtcNow, TNow, TTimeZoneLocal>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Two snapshots are equal only when all three fields match under their default comparers.
        // Snapshots taken at different instants therefore normally differ.
        return other != null
               && EqualityComparer<TUtcNow>.Default.Equals(utcNow, other.utcNow)
               && EqualityComparer<TNow>.Default.Equals(now, other.now)
               && EqualityComparer<TTimeZoneLocal>.Default.Equals(timeZoneLocal, other.timeZoneLocal);
    }

    /// <summary>
    /// Returns a hash code of this instance.
    /// </summary>
    /// <returns> A 32-bit signed integer hash code. </returns>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash combines the seed and then each field in order. The seed differs from the other
        // holders, so equal field values in different holder types need not collide.
        return ((unchecked(-1261688140 * -1521134295) + EqualityComparer<TUtcNow>.Default.GetHashCode(utcNow)) * -1521134295 
                + EqualityComparer<TNow>.Default.GetHashCode(now)) * -1521134295 
               + EqualityComparer<TTimeZoneLocal>.Default.GetHashCode(timeZoneLocal);
    }

    /// <summary>
    /// Returns a string that represents this instance.
    /// </summary>
    /// <returns> The <see cref="string"/>. </returns>
    [DebuggerHidden]
    public override string ToString()
    {
        // The resource format must reference no index above {2}, since only three arguments are
        // supplied.
        string format = ResourceStrings.GetString(12181);
        object[] args = new object[3];
        // A null field is passed as null and renders as empty text.
        args[0] = utcNow != null ? utcNow.ToString() : null;
        args[1] = now != null ? now.ToString() : null;
        args[2] = timeZoneLocal != null ? timeZoneLocal.ToString() : null;
        return string.Format(null, format, args);
    }
}
