using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable value holder for the framework description, OS description and OS version. Equality,
/// hashing and text cover all three.
/// </summary>
internal sealed class RuntimeInfo<TFrameworkDescription, TOSDescription, TOSVersion>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFrameworkDescription frameworkDescription;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TOSDescription osDescription;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TOSVersion osVersion;

    /// <summary>
    /// Gets the FrameworkDescription
    /// </summary>
    public TFrameworkDescription FrameworkDescription
    {
        get
        {
            return frameworkDescription;
        }
    }
    /// <summary>
    /// Gets the OSDescription
    /// </summary>
    public TOSDescription OSDescription
    {
        get
        {
            return osDescription;
        }
    }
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
    /// Initializes a new instance of the <see cref="RuntimeInfo{TFrameworkDescription, TOSDescription, TOSVersion}"/> class.
    /// </summary>
    [DebuggerHidden]
    public RuntimeInfo(TFrameworkDescription frameworkDescription, TOSDescription osDescription, TOSVersion osVersion)
    {
        this.frameworkDescription = frameworkDescription;
        this.osDescription = osDescription;
        this.osVersion = osVersion;
    }

    /// <summary>
    /// Checks whether the specified instance is equal to the another instance.
    /// </summary>
    /// <param name="obj">The instance to check.</param>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Only the same closed generic type can be equal. A null argument or a different type
        // yields false.
        var other = obj as RuntimeInfo<TFrameworkDescription, TOSDescription, TOSVersion>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Equality needs all three fields to match by their default comparers. Two null
        // descriptions count as equal.
        return other != null
               && EqualityComparer<TFrameworkDescription>.Default.Equals(frameworkDescription, other.frameworkDescription)
               && EqualityComparer<TOSDescription>.Default.Equals(osDescription, other.osDescription)
               && EqualityComparer<TOSVersion>.Default.Equals(osVersion, other.osVersion);
    }

    /// <summary>
    /// Returns a hash code of this instance.
    /// </summary>
    /// <returns> A 32-bit signed integer hash code. </returns>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The fields are combined in declaration order after this type's own seed. This keeps the
        // hash consistent with the fields used in Equals.
        return ((unchecked(-1031356700 * -1521134295) + EqualityComparer<TFrameworkDescription>.Default.GetHashCode(frameworkDescription)) * -1521134295 
                + EqualityComparer<TOSDescription>.Default.GetHashCode(osDescription)) * -1521134295 
               + EqualityComparer<TOSVersion>.Default.GetHashCode(osVersion);
    }

    /// <summary>
    /// Returns a string that represents this instance.
    /// </summary>
    /// <returns> The <see cref="string"/>. </returns>
    [DebuggerHidden]
    public override string ToString()
    {
        // The format fetched by key must use at most {0} to {2}. Extra placeholders throw
        // FormatException at this call.
        string format = ResourceStrings.GetString(11839);
        object[] args = new object[3];
        // Null fields are passed through as null and appear as empty text in the result.
        args[0] = frameworkDescription != null ? frameworkDescription.ToString() : null;
        args[1] = osDescription != null ? osDescription.ToString() : null;
        args[2] = osVersion != null ? osVersion.ToString() : null;
        return string.Format(null, format, args);
    }
}
