/*
 * Records that describe a shared aura: its metadata and the shared content array. Equality is
 * written by hand. EqualityContract keeps a base record from equalling a derived one, and the
 * Content array is compared item by item instead of by reference.
 */
using System;
using System.Linq;

namespace LorraLia.Shared.Sharing.Services;

public record ShareInfoMetadata : IEquatable<ShareInfoMetadata>
{
    public Uri ShareUri { get; init; }

    public AuraShareId ShareId { get; init; }

    public string UserName { get; init; }

    public string ContentJson { get; init; }

    public Version ClientVersion { get; init; }

    public long ViewsCount { get; init; }

    public DateTimeOffset UploadTimestamp { get; init; }

    public long Revision { get; init; }

    public bool IsPrivate { get; init; }

    #region MemberwiseEquality

    public virtual bool Equals(ShareInfoMetadata other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // ClientVersion goes through static Equals, so two null versions count as equal;
        // AuraShareId uses its ordinal string equality.
        return EqualityContract == other.EqualityContract && ShareUri == other.ShareUri && ShareId.Equals(other.ShareId) && UserName == other.UserName && ContentJson == other.ContentJson && Equals(ClientVersion, other.ClientVersion) && ViewsCount == other.ViewsCount && UploadTimestamp.Equals(other.UploadTimestamp) && Revision == other.Revision && IsPrivate == other.IsPrivate;
    }

    #endregion
}

public sealed record ShareInfo : ShareInfoMetadata, IEquatable<ShareInfo>
{
    public IAuraProperties[] Content { get; init; }

    #region MemberwiseEquality

    public bool Equals(ShareInfo other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Two null arrays are equal, null against non-null is unequal, and otherwise both arrays
        // need the same items in the same order.
        return base.Equals(other) && (Content == null ? other.Content == null : other.Content != null && Content.SequenceEqual(other.Content));
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = base.GetHashCode();
            // Items are folded as acc*31+hash, with null items counting as 0. For example, item
            // hashes 5 and 7 give 5, then 5*31+7=162, and the result is (base*397)^162. Unchecked
            // lets overflow wrap around.
            return (hashCode * 397) ^ (Content != null ? Content.Aggregate(0, (acc, item) => acc * 31 + (item?.GetHashCode() ?? 0)) : 0);
        }
    }

    public override string ToString()
    {
        // Content prints as the array's type name, not as its items.
        return $"{nameof(ShareInfo)} ({nameof(EqualityContract)}: {EqualityContract}, {nameof(ShareUri)}: {ShareUri}, {nameof(ShareId)}: {ShareId}, {nameof(UserName)}: {UserName}, {nameof(ContentJson)}: {ContentJson}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(ViewsCount)}: {ViewsCount}, {nameof(UploadTimestamp)}: {UploadTimestamp}, {nameof(Revision)}: {Revision}, {nameof(IsPrivate)}: {IsPrivate}, {nameof(Content)}: {Content})";
    }

    #endregion
}
