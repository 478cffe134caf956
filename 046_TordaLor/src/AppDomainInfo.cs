/*
 * Holds four values fixed at construction and gives them value semantics. Two instances are equal
 * when each pair of matching values agrees under that type's default EqualityComparer, and the
 * hash mixes all four values in declaration order. The text form fills a format string fetched
 * from ResourceStrings by a numeric key.
 */
using System;
using System.Collections.Generic;

internal sealed class AppDomainInfo<TId, TFriendlyName, TBaseDirectory, TDynamicDirectory>
{
    public TId Id { get; }
    public TFriendlyName FriendlyName { get; }
    public TBaseDirectory BaseDirectory { get; }
    public TDynamicDirectory DynamicDirectory { get; }
    /// <summary>
    /// Every property is get-only and set only here, so the instance's own fields cannot change
    /// after construction.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public AppDomainInfo(TId id, TFriendlyName friendlyName, TBaseDirectory baseDirectory, TDynamicDirectory dynamicDirectory)
    {
        Id = id;
        FriendlyName = friendlyName;
        BaseDirectory = baseDirectory;
        DynamicDirectory = dynamicDirectory;
    }
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        AppDomainInfo<TId, TFriendlyName, TBaseDirectory, TDynamicDirectory> other = obj as AppDomainInfo<TId, TFriendlyName, TBaseDirectory, TDynamicDirectory>;
        // The class declares no operator, so this is a reference comparison, and passing the same
        // instance returns true at once. A null argument, or an object of any other type, makes
        // the as-cast yield null, which returns false.
        if (this != other)
        {
            if (other != null)
            {
                // Values are compared in declaration order, and the first mismatch returns false
                // without checking the rest.
                if (EqualityComparer<TId>.Default.Equals(Id, other.Id))
                {
                    if (EqualityComparer<TFriendlyName>.Default.Equals(FriendlyName, other.FriendlyName))
                    {
                        if (EqualityComparer<TBaseDirectory>.Default.Equals(BaseDirectory, other.BaseDirectory))
                        {
                            return EqualityComparer<TDynamicDirectory>.Default.Equals(DynamicDirectory, other.DynamicDirectory);
                        }
                        return false;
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
        // With seed s, multiplier m and value hashes h1 to h4, the result is (((s*m + h1)*m +
        // h2)*m + h3)*m + h4.
        return (((unchecked(-982904899 * -1521134295) + EqualityComparer<TId>.Default.GetHashCode(Id)) * -1521134295 + EqualityComparer<TFriendlyName>.Default.GetHashCode(FriendlyName)) * -1521134295 + EqualityComparer<TBaseDirectory>.Default.GetHashCode(BaseDirectory)) * -1521134295 + EqualityComparer<TDynamicDirectory>.Default.GetHashCode(DynamicDirectory);
    }
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = ResourceStrings.GetString(24695);
        object[] args = new object[4];
        TId id = Id;
        // For a non-nullable value-type argument this test is always true, so ToString always
        // runs. A null reference or an empty Nullable gives a null argument, which string.Format
        // prints as empty text.
        args[0] = ((id != null) ? id.ToString() : null);
        TFriendlyName friendlyName = FriendlyName;
        args[1] = ((friendlyName != null) ? friendlyName.ToString() : null);
        TBaseDirectory baseDirectory = BaseDirectory;
        args[2] = ((baseDirectory != null) ? baseDirectory.ToString() : null);
        TDynamicDirectory dynamicDirectory = DynamicDirectory;
        args[3] = ((dynamicDirectory != null) ? dynamicDirectory.ToString() : null);
        // A null provider means the current culture is used. A placeholder index above 3 in the
        // fetched format would make string.Format throw FormatException.
        return string.Format(null, format, args);
    }
}
