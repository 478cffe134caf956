using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable value holder for the OS version and the two bitness values. Each is an open type
/// parameter, so nothing here assumes they are booleans.
/// </summary>
internal sealed class PlatformInfo<TOSVersion, TIs64BitProcess, TIs64BitOperatingSystem>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TOSVersion osVersion;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TIs64BitProcess is64BitProcess;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TIs64BitOperatingSystem is64BitOperatingSystem;

    /// <summary>
    /// Gets the OSVersion
    /// </summary>
    public TOSVersion OSVersion
    {
        get
        {
            return osVersion;
        }
    }
    /// <summary>
    /// Gets the Is64BitProcess
    /// </summary>
    public TIs64BitProcess Is64BitProcess
    {
        get
        {
            return is64BitProcess;
        }
    }
    /// <summary>
    /// Gets the Is64BitOperatingSystem
    /// </summary>
    public TIs64BitOperatingSystem Is64BitOperatingSystem
    {
        get
        {
            return is64BitOperatingSystem;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PlatformInfo{TOSVersion, TIs64BitProcess, TIs64BitOperatingSystem}"/> class.
    /// </summary>
    [DebuggerHidden]
    public PlatformInfo(TOSVersion osVersion, TIs64BitProcess is64BitProcess, TIs64BitOperatingSystem is64BitOperatingSystem)
    {
        this.osVersion = osVersion;
        this.is64BitProcess = is64BitProcess;
        this.is64BitOperatingSystem = is64BitOperatingSystem;
    }

    /// <summary>
    /// Checks whether the specified instance is equal to the another instance.
    /// </summary>
    /// <param name="obj">The instance to check.</param>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Differing type arguments produce a different class, so the cast yields null and the
        // result is false.
        var other = obj as PlatformInfo<TOSVersion, TIs64BitProcess, TIs64BitOperatingSystem>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // All three fields must be equal under their default comparers. Value-type fields such as
        // booleans are compared by value.
        return other != null
               && EqualityComparer<TOSVersion>.Default.Equals(osVersion, other.osVersion)
               && EqualityComparer<TIs64BitProcess>.Default.Equals(is64BitProcess, other.is64BitProcess)
               && EqualityComparer<TIs64BitOperatingSystem>.Default.Equals(is64BitOperatingSystem, other.is64BitOperatingSystem);
    }

    /// <summary>
    /// Returns a hash code of this instance.
    /// </summary>
    /// <returns> A 32-bit signed integer hash code. </returns>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each field's hash is multiplied into the running value after the seed. Changing the seed
        // or the order changes stored hashes, but not which instances are equal.
        return ((unchecked(1310102629 * -1521134295) + EqualityComparer<TOSVersion>.Default.GetHashCode(osVersion)) * -1521134295 
                + EqualityComparer<TIs64BitProcess>.Default.GetHashCode(is64BitProcess)) * -1521134295 
               + EqualityComparer<TIs64BitOperatingSystem>.Default.GetHashCode(is64BitOperatingSystem);
    }

    /// <summary>
    /// Returns a string that represents this instance.
    /// </summary>
    /// <returns> The <see cref="string"/>. </returns>
    [DebuggerHidden]
    public override string ToString()
    {
        // The resource text must hold placeholders no higher than {2} to match the three arguments
        // below.
        string format = ResourceStrings.GetString(12120);
        object[] args = new object[3];
        args[0] = osVersion != null ? osVersion.ToString() : null;
        // Value-type arguments are never null, so this test is always true for them. It matters
        // only when the type argument is a reference or nullable type.
        args[1] = is64BitProcess != null ? is64BitProcess.ToString() : null;
        args[2] = is64BitOperatingSystem != null ? is64BitOperatingSystem.ToString() : null;
        // A null provider lets string.Format use the current culture. The arguments are already
        // strings, so only the format text itself is affected.
        return string.Format(null, format, args);
    }
}
