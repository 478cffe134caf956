using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable value holder for four application-domain details. Fields are set once in the
/// constructor, and equality, hashing and text are all derived from them.
/// </summary>
internal sealed class AppDomainInfo2<TId, TFriendlyName, TBaseDirectory, TDynamicDirectory>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TId id;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFriendlyName friendlyName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TBaseDirectory baseDirectory;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TDynamicDirectory dynamicDirectory;

    /// <summary>
    /// Gets the Id
    /// </summary>
    public TId Id
    {
        get
        {
            return id;
        }
    }
    /// <summary>
    /// Gets the FriendlyName
    /// </summary>
    public TFriendlyName FriendlyName
    {
        get
        {
            return friendlyName;
        }
    }
    /// <summary>
    /// Gets the BaseDirectory
    /// </summary>
    public TBaseDirectory BaseDirectory
    {
        get
        {
            return baseDirectory;
        }
    }
    /// <summary>
    /// Gets the DynamicDirectory
    /// </summary>
    public TDynamicDirectory DynamicDirectory
    {
        get
        {
            return dynamicDirectory;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AppDomainInfo2{TId, TFriendlyName, TBaseDirectory, TDynamicDirectory}"/> class.
    /// </summary>
    [DebuggerHidden]
    public AppDomainInfo2(TId id, TFriendlyName friendlyName, TBaseDirectory baseDirectory, TDynamicDirectory dynamicDirectory)
    {
        this.id = id;
        this.friendlyName = friendlyName;
        this.baseDirectory = baseDirectory;
        this.dynamicDirectory = dynamicDirectory;
    }

    /// <summary>
    /// Checks whether the specified instance is equal to the another instance.
    /// </summary>
    /// <param name="obj">The instance to check.</param>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The cast matches only this exact closed generic type. An instance with different type
        // arguments, or a null argument, leaves other null, and the method returns false.
        var other = obj as AppDomainInfo2<TId, TFriendlyName, TBaseDirectory, TDynamicDirectory>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Each field is compared with its type's default comparer, which also treats two null
        // fields as equal. This must stay consistent with GetHashCode so that equal instances hash
        // alike.
        return other != null
               && EqualityComparer<TId>.Default.Equals(id, other.id)
               && EqualityComparer<TFriendlyName>.Default.Equals(friendlyName, other.friendlyName)
               && EqualityComparer<TBaseDirectory>.Default.Equals(baseDirectory, other.baseDirectory)
               && EqualityComparer<TDynamicDirectory>.Default.Equals(dynamicDirectory, other.dynamicDirectory);
    }

    /// <summary>
    /// Returns a hash code of this instance.
    /// </summary>
    /// <returns> A 32-bit signed integer hash code. </returns>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each field's hash is folded into the running value in declaration order, starting from a
        // per-type seed. Reordering the terms changes every hash but not equality. A null field
        // contributes the comparer's hash for null.
        return (((unchecked(-982904899 * -1521134295) + EqualityComparer<TId>.Default.GetHashCode(id)) * -1521134295 
                 + EqualityComparer<TFriendlyName>.Default.GetHashCode(friendlyName)) * -1521134295 
                + EqualityComparer<TBaseDirectory>.Default.GetHashCode(baseDirectory)) * -1521134295 
               + EqualityComparer<TDynamicDirectory>.Default.GetHashCode(dynamicDirectory);
    }

    /// <summary>
    /// Returns a string that represents this instance.
    /// </summary>
    /// <returns> The <see cref="string"/>. </returns>
    [DebuggerHidden]
    public override string ToString()
    {
        // The format text comes from the resource table and must have placeholders {0} to {3} at
        // most. A placeholder beyond the four arguments makes string.Format throw FormatException.
        string format = ResourceStrings.GetString(12040);
        object[] args = new object[4];
        // Fields are converted to text here with their own ToString, so string.Format only sees
        // strings or null. A null field prints as empty text.
        args[0] = id != null ? id.ToString() : null;
        args[1] = friendlyName != null ? friendlyName.ToString() : null;
        args[2] = baseDirectory != null ? baseDirectory.ToString() : null;
        args[3] = dynamicDirectory != null ? dynamicDirectory.ToString() : null;
        // The null provider means the current culture applies to any formatting done by the format
        // string itself.
        return string.Format(null, format, args);
    }
}
