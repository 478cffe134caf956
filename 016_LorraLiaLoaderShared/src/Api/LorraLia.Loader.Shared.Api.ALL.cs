/*
 * Holds two mutable data records that compare by value: a user name with its content, and an
 * uploaded file's name, URL and id. The == and != operators call static object.Equals, which
 * handles null operands and then reaches the typed Equals, comparing every string property.
 * GetHashCode mixes the same properties, so equal instances hash alike, and Clone copies each
 * property into a new instance.
 */
using System;
using System.Collections.Immutable;
using System.Net.Http;
using TordaLor.Native;
using RestEase;
using Unity.Lifetime;

namespace LorraLia.Loader.Shared.Api;

public sealed class UserContent : IEquatable<UserContent>
{
    /// <summary>
    /// Both properties start as null until assigned, and GetHashCode calls into each, so hashing an
    /// instance before setting them throws.
    /// </summary>
    public string UserName { get; set; } = default!;
    public string Content { get; set; } = default!;

    public override string ToString()
    {
        return $"{nameof(UserName)}: {UserName}\n" +
               $"{nameof(Content)}: {Content}";
    }

    /// <summary>
    /// Static object.Equals returns true when both operands are null and false when only one is;
    /// otherwise it calls the overridden Equals(object).
    /// </summary>
    public static bool operator !=(UserContent left, UserContent right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(UserContent left, UserContent right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Each property is folded in as result*397 XOR its hash, wrapping silently on
            // overflow. The properties are settable, so changing one after the instance is used as
            // a dictionary key leaves it under the old hash.
            var result = 85963061;
            result = (result*397) ^ UserName.GetHashCode();
            result = (result*397) ^ Content.GetHashCode();
            return result;
        }
    }

    public override bool Equals(object? obj)
    {
        return ReferenceEquals(this, obj) || obj is UserContent other && Equals(other);
    }

    public bool Equals(UserContent? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // String == is case-sensitive and ordinal, and two null values count as equal.
        return UserName==other.UserName && Content==other.Content;
    }

    public UserContent Clone()
    {
        // Strings are immutable, so later assignments to either instance never affect the other.
        return new UserContent
        {
            UserName = UserName, Content = Content
        };
    }
}
public sealed class UploadedFile : IEquatable<UploadedFile>
{
    public string UploadedFileName { get; set; } = default!;
    public string Url { get; set; } = default!;
    public string Id { get; set; } = default!;

    public override string ToString()
    {
        return $"{nameof(UploadedFileName)}: {UploadedFileName}\n" +
               $"{nameof(Url)}: {Url}\n" +
               $"{nameof(Id)}: {Id}";
    }

    public static bool operator !=(UploadedFile left, UploadedFile right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(UploadedFile left, UploadedFile right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Uses the same scheme with its own seed, folding in all three properties in order.
            var result = 315599281;
            result = (result*397) ^ UploadedFileName.GetHashCode();
            result = (result*397) ^ Url.GetHashCode();
            result = (result*397) ^ Id.GetHashCode();
            return result;
        }
    }

    public override bool Equals(object? obj)
    {
        return ReferenceEquals(this, obj) || obj is UploadedFile other && Equals(other);
    }

    public bool Equals(UploadedFile? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // All three must match, so the same URL with a different Id is unequal.
        return UploadedFileName==other.UploadedFileName && Url==other.Url && Id==other.Id;
    }

    public UploadedFile Clone()
    {
        return new UploadedFile
        {
            UploadedFileName = UploadedFileName, Url = Url, Id = Id
        };
    }
}
