/*
 * Stores three values in an immutable object that compares by content rather than identity.
 * Equality and hashing both walk the same three values with their default comparers, so equal
 * instances hash alike. The string form looks up a format through ResourceStrings.ResolveString
 * and inserts each value's text.
 */
using System;
using System.Collections.Generic;

internal sealed class RuntimeInfo<TFrameworkDescription, TOSDescription, TOSVersion>
{
    public TFrameworkDescription FrameworkDescription { get; }
    public TOSDescription OSDescription { get; }
    public TOSVersion OSVersion { get; }
    [System.Diagnostics.DebuggerHidden]
    public RuntimeInfo(TFrameworkDescription frameworkDescription, TOSDescription osDescription, TOSVersion osVersion)
    {
        FrameworkDescription = frameworkDescription;
        OSDescription = osDescription;
        OSVersion = osVersion;
    }
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        RuntimeInfo<TFrameworkDescription, TOSDescription, TOSVersion> other = obj as RuntimeInfo<TFrameworkDescription, TOSDescription, TOSVersion>;
        // Both sides are cast to object, so this compares references, and an object compared with
        // itself returns true immediately.
        if ((object)this != (object)other)
        {
            // A null argument, or one of another type, leaves other null and yields false.
            if (other != null)
            {
                // FrameworkDescription is checked first, then OSDescription, then OSVersion. The
                // method returns false at the first value that differs.
                if (EqualityComparer<TFrameworkDescription>.Default.Equals(FrameworkDescription, other.FrameworkDescription))
                {
                    if (EqualityComparer<TOSDescription>.Default.Equals(OSDescription, other.OSDescription))
                    {
                        return EqualityComparer<TOSVersion>.Default.Equals(OSVersion, other.OSVersion);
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
        // For value hashes a, b and c, seed s and multiplier m, the result is ((s*m + a)*m + b)*m
        // + c. Swapping two values therefore generally changes the hash.
        return ((unchecked(-1031356700 * -1521134295) + EqualityComparer<TFrameworkDescription>.Default.GetHashCode(FrameworkDescription)) * -1521134295 + EqualityComparer<TOSDescription>.Default.GetHashCode(OSDescription)) * -1521134295 + EqualityComparer<TOSVersion>.Default.GetHashCode(OSVersion);
    }
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = ResourceStrings.ResolveString(24867);
        object[] obj = new object[3];
        // obj2, obj3 and obj4 are the same array as obj under other names, so the three writes
        // fill obj itself.
        object[] obj2 = obj;
        int num = 0;
        TFrameworkDescription frameworkDescription = FrameworkDescription;
        // The boxing cast means a non-nullable value type is never null here and always has
        // ToString called. Null references give a null slot, which Format prints as empty.
        obj2[num] = (((object)frameworkDescription != null) ? frameworkDescription.ToString() : null);
        object[] obj3 = obj;
        int num2 = 1;
        TOSDescription osDescription = OSDescription;
        obj3[num2] = (((object)osDescription != null) ? osDescription.ToString() : null);
        object[] obj4 = obj;
        int num3 = 2;
        TOSVersion osVersion = OSVersion;
        obj4[num3] = (((object)osVersion != null) ? osVersion.ToString() : null);
        // The current culture applies because the provider is null. The resolved format may use
        // indices 0 to 2, and anything higher throws FormatException.
        return string.Format(null, format, obj);
    }
}
