/*
 * Bundles three values into an immutable object with structural equality. Equal instances produce
 * equal hashes, since both methods read the same three values through the same default comparers.
 * ToString turns each value into text, or null, and formats them with a resource string.
 */
using System;
using System.Collections.Generic;

internal sealed class ClockProvider<TUtcNow, TNow, TTimeZoneLocal>
{
    public TUtcNow UtcNow { get; }
    public TNow Now { get; }
    public TTimeZoneLocal TimeZoneLocal { get; }
    [System.Diagnostics.DebuggerHidden]
    public ClockProvider(TUtcNow utcNow, TNow now, TTimeZoneLocal timeZoneLocal)
    {
        UtcNow = utcNow;
        Now = now;
        TimeZoneLocal = timeZoneLocal;
    }
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        ClockProvider<TUtcNow, TNow, TTimeZoneLocal> other = obj as ClockProvider<TUtcNow, TNow, TTimeZoneLocal>;
        // Here != compares references, so an instance compared with itself is equal without any
        // value checks.
        if (this != other)
        {
            // The as-cast returns null for a null argument or a different type, so both cases end
            // as not equal.
            if (other != null)
            {
                if (EqualityComparer<TUtcNow>.Default.Equals(UtcNow, other.UtcNow))
                {
                    if (EqualityComparer<TNow>.Default.Equals(Now, other.Now))
                    {
                        return EqualityComparer<TTimeZoneLocal>.Default.Equals(TimeZoneLocal, other.TimeZoneLocal);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return true;
    }
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash is built as ((seed*m + hash(UtcNow))*m + hash(Now))*m + hash(TimeZoneLocal),
        // where m is the repeated multiplier. The order of the values therefore matters.
        return ((unchecked(-1261688140 * -1521134295) + EqualityComparer<TUtcNow>.Default.GetHashCode(UtcNow)) * -1521134295 + EqualityComparer<TNow>.Default.GetHashCode(Now)) * -1521134295 + EqualityComparer<TTimeZoneLocal>.Default.GetHashCode(TimeZoneLocal);
    }
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = ResourceStrings.GetString(25485);
        object[] args = new object[3];
        TUtcNow utcNow = UtcNow;
        // For a nullable or reference type the null test guards ToString. For a plain value type
        // it always passes.
        args[0] = ((utcNow != null) ? utcNow.ToString() : null);
        TNow now = Now;
        args[1] = ((now != null) ? now.ToString() : null);
        TTimeZoneLocal timeZoneLocal = TimeZoneLocal;
        args[2] = ((timeZoneLocal != null) ? timeZoneLocal.ToString() : null);
        // The format is applied with the current culture. Null entries in the array are printed as
        // empty text.
        return string.Format(null, format, args);
    }
}
