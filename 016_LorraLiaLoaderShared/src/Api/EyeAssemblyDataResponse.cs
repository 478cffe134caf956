/*
 * Wraps a single Id string as a serializable response whose equality, hash code and == / !=
 * operators depend on Id alone. Two instances with the same Id are equal, and so are two instances
 * that both have a null Id.
 */
using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

[Serializable]
public sealed class EyeAssemblyDataResponse : IEquatable<EyeAssemblyDataResponse>
{
    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    public string Id { get; set; }

    public override string ToString()
    {
        return StringExtensions.FormatWith("Id: {0}", this.Id);
    }

    public static bool operator !=(EyeAssemblyDataResponse left, EyeAssemblyDataResponse right)
    {
        return !(left == right);
    }

    public static bool operator ==(EyeAssemblyDataResponse left, EyeAssemblyDataResponse right)
    {
        // The default comparer checks for null first: two nulls are equal and one null is unequal.
        // Only two non-null values reach Equals(EyeAssemblyDataResponse).
        return EqualityComparer<EyeAssemblyDataResponse>.Default.Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (this.Id != null ? this.Id.GetHashCode() : 0);
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as EyeAssemblyDataResponse);
    }

    public bool Equals(EyeAssemblyDataResponse other)
    {
        return other != null && (ReferenceEquals(this, other) || EqualityComparer<string>.Default.Equals(this.Id, other.Id));
    }

    public EyeAssemblyDataResponse EyeAuth_Clone()
    {
        return this.MemberwiseClone() as EyeAssemblyDataResponse;
    }
}
