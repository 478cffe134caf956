using System.Collections.Generic;

namespace TordaLor.Native;

/// <summary>
/// Immutable pair of resource names. Equality and hashing use both names, so the same internal
/// resource with a different source is a separate value.
/// </summary>
internal sealed class ResourceIconValues<TInternalResourceName, TSourceName>(TInternalResourceName InternalResourceName, TSourceName SourceName)
{
    public TInternalResourceName InternalResourceName { get; } = InternalResourceName;

    public TSourceName SourceName { get; } = SourceName;

    public override bool Equals(object obj)
    {
        if (!ReferenceEquals(this, obj))
        {
            if (obj is ResourceIconValues<TInternalResourceName, TSourceName>)
            {
                // EqualityComparer.Default follows each type's own Equals. For strings that
                // comparison is ordinal and case-sensitive.
                if (EqualityComparer<TInternalResourceName>.Default.Equals(InternalResourceName, ((ResourceIconValues<TInternalResourceName, TSourceName>)obj).InternalResourceName))
                {
                    return EqualityComparer<TSourceName>.Default.Equals(SourceName, ((ResourceIconValues<TInternalResourceName, TSourceName>)obj).SourceName);
                }
            }

            return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        // This is the same multiply-and-add fold as the other holders, with its own seed so that
        // different holder types spread their hashes differently.
        return (unchecked(-1023476528 * -1521134295) + EqualityComparer<TInternalResourceName>.Default.GetHashCode(InternalResourceName)) * -1521134295 + EqualityComparer<TSourceName>.Default.GetHashCode(SourceName);
    }

    public override string ToString()
    {
        return string.Format(
            null,
            ResourceStrings.GetString(16406),
            (InternalResourceName is null) ? null : InternalResourceName.ToString(),
            (SourceName is null) ? null : SourceName.ToString()
        );
    }
}
