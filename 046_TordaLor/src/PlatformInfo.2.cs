/*
 * Keeps three values as a read-only record with value equality and a matching hash. Equals returns
 * true only when all three values match by their default comparers. ToString gets its format
 * through ResourceStrings.ResolveString and fills three slots with each value's text, or null.
 */
using System;
using System.Collections.Generic;

internal sealed class PlatformInfo<TOSVersion, TIs64BitProcess, TIs64BitOperatingSystem>
{
    public TOSVersion OSVersion { get; }
    public TIs64BitProcess Is64BitProcess { get; }
    public TIs64BitOperatingSystem Is64BitOperatingSystem { get; }
    [System.Diagnostics.DebuggerHidden]
    public PlatformInfo(TOSVersion osVersion, TIs64BitProcess is64BitProcess, TIs64BitOperatingSystem is64BitOperatingSystem)
    {
        OSVersion = osVersion;
        Is64BitProcess = is64BitProcess;
        Is64BitOperatingSystem = is64BitOperatingSystem;
    }
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        PlatformInfo<TOSVersion, TIs64BitProcess, TIs64BitOperatingSystem> other = obj as PlatformInfo<TOSVersion, TIs64BitProcess, TIs64BitOperatingSystem>;
        // The object casts force reference comparison, so the same instance returns true before
        // any value is compared.
        if ((object)this != (object)other)
        {
            // When obj is null or not this exact generic type, other is null and the result is
            // false.
            if (other != null)
            {
                // The order is OSVersion, then Is64BitProcess, then Is64BitOperatingSystem, and
                // the first inequality ends the check.
                if (EqualityComparer<TOSVersion>.Default.Equals(OSVersion, other.OSVersion))
                {
                    if (EqualityComparer<TIs64BitProcess>.Default.Equals(Is64BitProcess, other.Is64BitProcess))
                    {
                        return EqualityComparer<TIs64BitOperatingSystem>.Default.Equals(Is64BitOperatingSystem, other.Is64BitOperatingSystem);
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
        // Each step multiplies the running total and adds the next value's default-comparer hash,
        // starting from the seed times the multiplier.
        return ((unchecked(1310102629 * -1521134295) + EqualityComparer<TOSVersion>.Default.GetHashCode(OSVersion)) * -1521134295 + EqualityComparer<TIs64BitProcess>.Default.GetHashCode(Is64BitProcess)) * -1521134295 + EqualityComparer<TIs64BitOperatingSystem>.Default.GetHashCode(Is64BitOperatingSystem);
    }
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = ResourceStrings.ResolveString(24825);
        object[] obj = new object[3];
        // obj2, obj3 and obj4 all alias the same array obj, so each write lands in the array that
        // is passed to Format.
        object[] obj2 = obj;
        int num = 0;
        TOSVersion osVersion = OSVersion;
        // Casting to object boxes a value type, so a non-nullable value always passes the test and
        // has ToString called. A null reference or an empty Nullable stores null.
        obj2[num] = (((object)osVersion != null) ? osVersion.ToString() : null);
        object[] obj3 = obj;
        int num2 = 1;
        TIs64BitProcess is64BitProcess = Is64BitProcess;
        obj3[num2] = (((object)is64BitProcess != null) ? is64BitProcess.ToString() : null);
        object[] obj4 = obj;
        int num3 = 2;
        TIs64BitOperatingSystem is64BitOperatingSystem = Is64BitOperatingSystem;
        obj4[num3] = (((object)is64BitOperatingSystem != null) ? is64BitOperatingSystem.ToString() : null);
        // With a null provider, formatting follows the current culture. Null entries appear as
        // empty text, and a placeholder beyond index 2 throws FormatException.
        return string.Format(null, format, obj);
    }
}
