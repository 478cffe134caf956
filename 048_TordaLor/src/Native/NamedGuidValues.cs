using System;
using System.Collections.Generic;
namespace TordaLor.Native;
/// <summary>
/// Immutable name and id pair; both parts take part in equality, so one id under two names gives
/// two unequal values.
/// </summary>
internal sealed class NamedGuidValues<TName, TGuid>(TName Name, TGuid Guid)
{
    public TName Name { get; } = Name;

    public TGuid Guid { get; } = Guid;

    public override bool Equals(object obj)
    {
        if (!ReferenceEquals(this, obj))
        {
            if (obj is NamedGuidValues<TName, TGuid>)
            {
                // A differing Name short-circuits, so Guid is compared only when the names already
                // match.
                if (EqualityComparer<TName>.Default.Equals(Name, ((NamedGuidValues<TName, TGuid>)obj).Name))
                {
                    return EqualityComparer<TGuid>.Default.Equals(Guid, ((NamedGuidValues<TName, TGuid>)obj).Guid);
                }
            }

            return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        // Overflow is allowed to wrap; the result depends on the order Name then Guid.
        return (unchecked(-584219980 * -1521134295) + EqualityComparer<TName>.Default.GetHashCode(Name)) * -1521134295 + EqualityComparer<TGuid>.Default.GetHashCode(Guid);
    }

    public override string ToString()
    {
        return string.Format(
            null,
            ResourceStrings.GetString(17253),
            (Name is null) ? null : Name.ToString(),
            (Guid is null) ? null : Guid.ToString()
        );
    }
}
